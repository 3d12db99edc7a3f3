using System;
using System.Threading.Tasks;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Tests.Host;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Payment
{
    /// <summary>
    /// The card reader jobs on the VirtualCardReader, and the scans the magnetic card utility relays.
    /// </summary>
    [Collection(RunningProgramCollection.Name)]
    public sealed class CardReaderJobTests
    {
        private readonly RunningProgram _program;

        /// <summary>
        /// The program is shared through RunningProgramCollection.
        /// </summary>
        public CardReaderJobTests(RunningProgram program) => _program = program;

        [Fact]
        public async Task ScansRelayedThroughNotificationHub_ArePushedToTheClient()
        {
            await using var nh = await HubClient.Open(_program);
            var card = await nh.Call("McuCardScanned", "sendCardScanResult", "4711");
            // The barcode is padded to the Unicard length (14) and sent with the raw scan.
            var barcode = await nh.Call("McuBarcodeScanned", "sendBarcodeScan", "4711");
            var config = await nh.Connection.InvokeAsync<McuConfigView>("GetMcuConfig");

            Assert.Equal("4711", card.GetProperty("CardNumber").GetString());
            // A card scanned this way carries an empty locker number.
            Assert.Equal("", card.GetProperty("LockerNumber").GetString());
            // "4711" gets ten leading zeros to reach 14 digits, then a comma and the raw scan.
            Assert.Equal("00000000004711,4711", barcode.GetProperty("Barcode").GetString());
            // The keyboard reader is not the selected barcode reader.
            Assert.False(config.IsEnabled);
        }

        [Fact]
        public async Task ScanFromTheMagneticCardUtilityHub_IsPushedToNotificationHubClients()
        {
            await using var nh = await HubClient.Open(_program);
            await using var mcu = await HubClient.Open(_program, "/magneticCardUtilityHub");
            // Listening starts before the MCU hub call so the push cannot be missed.
            var answer = nh.Listen("sendCardScanResult");
            await mcu.Connection.InvokeAsync("NotificationReceived", new { Input = "9001" });
            Assert.Equal("9001", (await answer.WaitAsync(TimeSpan.FromSeconds(20))).GetProperty("CardNumber").GetString());
        }

        [Fact]
        public async Task DoAferCardScan_AnswersOnlyAnError()
        {
            await using var nh = await HubClient.Open(_program);
            // Wrapped in new object[] so null goes through as one argument rather than as a null
            // params array. It is answered with CardReader InvalidArgument.
            var error = await nh.Call("DoAferCardScan", "sendAferCardScanResult", new object[] { null });
            Assert.Equal(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.InvalidArgument), error.GetProperty("FailureReason").GetString());

            // The virtual reader gives its feedback without an answer.
            await Assert.ThrowsAsync<TimeoutException>(() =>
                nh.Call("DoAferCardScan", "sendAferCardScanResult", new { IsSuccess = true }).WaitAsync(TimeSpan.FromSeconds(3)));
        }

        [Fact]
        public async Task LockerTagOnTheVirtualCard_IsEmptyAndWritesSucceed()
        {
            await using var nh = await HubClient.Open(_program);
            var locker = await nh.Call("DoGetLockerNumber", "sendGetLockerNumberResult", new { CardNumber = "4711" });
            var write = await nh.Call("DoWriteUserCardDate", "sendWriteUserCardDateResult",
                new { CardNumber = "4711", StartDate = new DateTime(2025, 1, 1), EndDate = new DateTime(2025, 12, 31) });
            var clear = await nh.Call("DoClearLockerNumber", "sendClearLockerNumberResult");

            Assert.True(locker.GetProperty("Status").GetBoolean());
            Assert.Equal("", locker.GetProperty("TagValue").GetString());
            Assert.True(write.GetProperty("Status").GetBoolean());
            Assert.True(clear.GetProperty("Status").GetBoolean());
        }

        /// <summary>
        /// Only IsEnabled is read from the config; other properties are ignored on deserialization.
        /// </summary>
        private sealed class McuConfigView
        {
            public bool IsEnabled { get; set; }
        }
    }
}
