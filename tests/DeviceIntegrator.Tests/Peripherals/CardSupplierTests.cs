using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DeviceIntegrator.Devices.CardSupplier;
using DeviceIntegrator.Devices.CardSupplier.CRT591;
using DeviceIntegrator.Devices.CardSupplier.CRT591.Communication;
using Quaratro.Common;
using Xunit;

namespace DeviceIntegrator.Tests.Peripherals
{
    /// <summary>Drives Crt591CardSupplier over the CRT_591 native stand-in (loaded through CRT591_STANDIN_CARDS).</summary>
    public class CardSupplierTests
    {
        /// <summary>
        /// The defaults are 14 digits in decimal, keeping the first digits.
        /// </summary>
        private sealed class Settings : ICrt591Settings, ICardSupplierSettings
        {
            public int BaudRate => 38400;
            public int ComPort => 1;
            public int PickupTimeoutInSeconds => 1;
            public int CardLength { get; init; } = 14;
            public bool GetLastXDigits { get; init; }
            public string SelectedCardSupplier => "Crt591CardSupplier";
            public CardNumberFormat CardNumberFormat { get; init; } = CardNumberFormat.Decimal;
        }

        private sealed class Notifier : ICardSupplierStatusNotifier
        {
            public readonly List<(string Status, string Error)> Sent = new();
            public void SendNotification(string deviceModel, string deviceStatus, string errorMessage) => Sent.Add((deviceStatus, errorMessage));
        }

        /// <summary>
        /// cards sets how many cards the stacker holds. pickupReads sets after how many reads an
        /// ejected card counts as collected, and null leaves it unset.
        /// </summary>
        private static Crt591CardSupplier Open(int cards, Notifier notifier, Settings settings = null, int? pickupReads = null)
        {
            // The native stand-in reads the process environment, which Environment.SetEnvironmentVariable leaves alone on Linux.
            setenv("CRT591_STANDIN_CARDS", cards.ToString(), 1);
            // An empty value clears a count set by an earlier test in the same process.
            setenv("CRT591_STANDIN_PICKUP_READS", pickupReads?.ToString() ?? "", 1);
            settings ??= new Settings();
            var supplier = new Crt591CardSupplier(new Crt591Executor(settings, settings, notifier, new ApplicationExitCancellationTokenManager()));
            // Every test needs a device that started. A failed start fails here rather than in a
            // later step.
            Assert.True(supplier.Initialize());
            return supplier;
        }

        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        /// <summary>
        /// The card id 04A10001 is 77660161 in decimal. Its reversed bytes, 0100A104, are 16818436,
        /// and the last four digits of that are 8436. A length above the digit count neither pads
        /// nor cuts.
        /// </summary>
        [Theory]
        [InlineData(CardNumberFormat.Hex, 14, false, "04A10001")]
        [InlineData(CardNumberFormat.ReversedHex, 14, false, "0100A104")]
        [InlineData(CardNumberFormat.Decimal, 14, false, "77660161")]
        [InlineData(CardNumberFormat.ReversedDecimal, 4, true, "8436")]
        [InlineData(CardNumberFormat.Decimal, 4, false, "7766")]
        public void IssuedCard_IsReadInTheConfiguredFormatAndLength(CardNumberFormat format, int length, bool lastDigits, string expected)
        {
            using var supplier = Open(10, new Notifier(), new Settings { CardNumberFormat = format, CardLength = length, GetLastXDigits = lastDigits });

            supplier.PrepareCard();

            Assert.Equal(expected, supplier.ReadCardNumber());
        }

        [Fact]
        public void IssuingTheLastCard_ReportsEmptyStacker_AndCollectedCardIsSeen()
        {
            var notifier = new Notifier();
            // With zero pickup reads, the ejected card counts as taken at once.
            using var supplier = Open(1, notifier, pickupReads: 0);

            supplier.PrepareCard();
            supplier.ReadCardNumber();
            supplier.EjectCard();

            // The last status after the eject reports an empty stacker and carries no error text.
            Assert.Equal(("One card at the RF/IC card operation position. No card in stacker. The error card bin is not full.", (string)null), notifier.Sent[^1]);
            Assert.True(supplier.CheckIfCardCollected());
        }

        [Fact]
        public void RejectedCard_GoesToTheBin_AndAnEmptyStackerFailsTheNextIssue()
        {
            var notifier = new Notifier();
            using var supplier = Open(1, notifier);

            supplier.PrepareCard();
            supplier.EjectCard();
            // Without a pickup the ejected card is still at the mouth, so it is not collected.
            Assert.False(supplier.CheckIfCardCollected());
            supplier.RejectCard();

            var error = Assert.Throws<Crt591OperationFailedException>(supplier.PrepareCard);
            Assert.Equal("A0, Stacker is empty", error.DeviceError);
        }
    }
}
