using System;
using System.Linq;
using DeviceIntegrator.Devices.BarcodeReader.Policy;
using DeviceIntegrator.Devices.BarcodeReader.Policy.Magtek;
using DeviceIntegrator.Devices.CardReader;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.ActionHandlers;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.DirectConnect;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.EndDate;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Lockers;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.MessageParsers.Responses;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses;
using DeviceIntegrator.Infrastructure.Wrappers;
using Xunit;

namespace DeviceIntegrator.Tests.Readers
{
    public class ReaderRulesTests
    {
        /// <summary>
        /// An input that matches neither policy yields no policy.
        /// </summary>
        private static readonly CardScanPolicyFactory Policies = new(new ICardScanPolicy[]
        {
            new UserCardScanPolicy(),
            new MagtekPaymentCardScanPolicy(new MagtekRegexPatternProvider(), new MagtekRegexParserBuilder()),
        });

        /// <summary>
        /// Track 1 carries the number, LAST/FIRST and the expiry as YYMM. The second case shows
        /// that "=" after the name is accepted in place of "^".
        /// </summary>
        [Theory]
        [InlineData("%B4111111111111111^DOE/JOHN^2512101?;4111111111111111=2512101?", "4111111111111111", "JOHN", "DOE", 25, 12)]
        [InlineData("%B5500005555555559^SMITH/ANNA=2907101?;5500005555555559=2907101?", "5500005555555559", "ANNA", "SMITH", 29, 7)]
        public void MagtekSwipe_IsReadAsPaymentCard(string swipe, string number, string firstName, string lastName, int year, int month)
        {
            var policy = Policies.Create(swipe).Value;

            var card = Assert.IsType<CreditCardScanNotification>(policy.Use(swipe).Outcome);
            Assert.Equal((number, firstName, lastName, year, month), (card.CardNumber, card.HolderFirstName, card.HolderLastName, card.ValidToYear.Value, card.ValidToMonth.Value));
        }

        /// <summary>
        /// Only digits with a non-zero value count, and leading zeros are kept as read. "0", a
        /// sign, a letter or blank input match no policy.
        /// </summary>
        [Theory]
        [InlineData("12345", true)]
        [InlineData("00123", true)]
        [InlineData("0", false)]
        [InlineData("-5", false)]
        [InlineData("12a45", false)]
        [InlineData(" ", false)]
        public void PlainDigits_AreReadAsUserCard_OtherInputByNoPolicy(string input, bool isUserCard)
        {
            var policy = Policies.Create(input);

            Assert.Equal(isUserCard, policy.HasValue);
            if (isUserCard)
            {
                var card = Assert.IsType<UserCardScanNotification>(policy.Value.Use(input).Outcome);
                Assert.Equal((input, string.Empty), (card.CardNumber, card.LockerNumber));
            }
        }

        /// <summary>
        /// The clock is fixed and moved by hand to place the second scan at an exact offset.
        /// </summary>
        private sealed class Clock : ITime
        {
            public DateTime Utc = new(2026, 1, 1, 12, 0, 0, DateTimeKind.Utc);
            public DateTime Now() => Utc;
            public DateTime NowUtc() => Utc;
            public TimeSpan DiffFromNow(DateTime date) => Utc - date;
        }

        /// <summary>
        /// With a one-second timeout, 999 ms is still a duplicate and 1000 ms is not. The
        /// comparison ignores hex letter case, and a different card is not a duplicate.
        /// </summary>
        [Theory]
        [InlineData("04A1B2", 500, true)]
        [InlineData("04a1b2", 999, true)]
        [InlineData("04A1B2", 1000, false)]
        [InlineData("04A1B3", 10, false)]
        public void RescanOfTheSameCard_WithinTimeout_IsDuplicated(string secondCard, int afterMs, bool duplicated)
        {
            var clock = new Clock();
            var detector = new DuplicatedCardScanDetector(clock, TimeSpan.FromSeconds(1));
            Assert.False(detector.IsDuplicatedCardScan("04A1B2"));

            clock.Utc = clock.Utc.AddMilliseconds(afterMs);

            Assert.Equal(duplicated, detector.IsDuplicatedCardScan(secondCard));
        }

        /// <summary>
        /// The given JSON goes through a parser list with an unrelated parser first, so the match
        /// is by caption, not by position.
        /// </summary>
        private sealed class ReadHandler : IActionHandler<ReadLockerInfoRequest, ReadLockerInfoResponse>
        {
            public string Json;
            public ReadLockerInfoResponse Handle(ReadLockerInfoRequest request) =>
                new ResponseParser(new IResponseMessageParser[] { new QuickRemoveDeviceResponseParser(), new ReadLockerInfoResponseParser() })
                    .Parse<ReadLockerInfoResponse>(Json);
        }

        /// <summary>
        /// This records the request and always reports success.
        /// </summary>
        private sealed class WriteHandler : IActionHandler<WriteLockerInfoRequest, WriteLockerInfoResponse>
        {
            public WriteLockerInfoRequest Written;
            public WriteLockerInfoResponse Handle(WriteLockerInfoRequest request)
            {
                Written = request;
                return new WriteLockerInfoResponse { RequestStatus = new RequestStatus { Successful = true } };
            }
        }

        /// <summary>
        /// Segments of 0 are skipped, and all zero gives "". A failed read gives "" even with a
        /// non-zero segment.
        /// </summary>
        [Theory]
        [InlineData(true, "[{\"LockerNumber\":0},{\"LockerNumber\":12},{\"LockerNumber\":7}]", "12")]
        [InlineData(true, "[{\"LockerNumber\":0}]", "")]
        [InlineData(false, "[{\"LockerNumber\":5}]", "")]
        public void LockerNumber_IsTheFirstNonZeroSegment_OfASuccessfulRead(bool successful, string segments, string expected)
        {
            // This builds a read response with the given status and segments.
            var json = "{\"Caption\":\"NW_ReadLockerInfoResponse\",\"IsResponse\":true,\"RequestStatus\":{\"Successful\":" + successful.ToString().ToLowerInvariant() +
                       "},\"Parameters\":{\"LockerSegments\":" + segments + "}}";
            var lockers = new InCardLockerSystem(new ReadHandler { Json = json }, new WriteHandler());

            Assert.Equal(expected, lockers.GetLockerNumber("device", "card"));
        }

        [Fact]
        public void FailedCardRead_WritesNoEndDateOverTheCard()
        {
            var write = new WriteHandler();
            // The read reports failure, so no end date may be written over the card.
            var endDates = new InCardEndDateSystem(write, new ReadHandler { Json = "{\"Caption\":\"NW_ReadLockerInfoResponse\",\"IsResponse\":true,\"RequestStatus\":{\"Successful\":false}}" });

            endDates.WriteEndDate("device", new DateTime(2026, 12, 31));

            Assert.Null(write.Written);
        }

        [Fact]
        public void GantnerResponse_IsParsedByTheParserOfItsCaption()
        {
            var parser = new ResponseParser(new IResponseMessageParser[] { new ReadLockerInfoResponseParser(), new QuickRemoveDeviceResponseParser(), new TerminateAllDevicesResponseParser() });

            Assert.IsType<QuickRemoveDeviceResponse>(parser.Parse("{\"Caption\":\"DC_QuickRemoveDeviceResponse\"}"));
            Assert.IsType<TerminateAllDevicesResponse>(parser.Parse("{\"Caption\":\"DC_TerminateAllDevicesResponse\"}"));
            // An unknown caption yields null rather than an exception.
            Assert.Null(parser.Parse("{\"Caption\":\"DC_Unknown\"}"));
        }

        /// <summary>
        /// In normal order, A1B2 is 41394. Reversal reverses the characters to 2B1A, which is
        /// 11034. Input that is not hex gives "0".
        /// </summary>
        [Theory]
        [InlineData(false, "A1B2", "41394")]
        [InlineData(true, "A1B2", "11034")]
        [InlineData(true, "XYZ", "0")]
        public void HexCardNumber_IsConvertedToDecimal_AsEncoded(bool reversal, string hex, string expected)
        {
            IHexCardNumberConverter converter = reversal ? new ReversalHexCardNumberConverter() : new NormalHexCardNumberConverter();

            Assert.Equal(expected, converter.ConvertToDecimal(hex));
        }
    }
}
