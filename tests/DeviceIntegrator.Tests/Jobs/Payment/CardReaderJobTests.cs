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

        public CardReaderJobTests(RunningProgram program) => _program = program;

        private Task<HubClient> Nh() => HubClient.Connect(_program.ProgramUrl + "/notificationHub");

        [Fact]
        public async Task ScansRelayedThroughNotificationHub_ArePushedToTheClient()
        {
            await using var nh = await Nh();
            var card = await nh.Answer("sendCardScanResult", "McuCardScanned", "4711");
            // The barcode is padded to the Unicard length (14) and sent with the raw scan.
            var barcode = await nh.Answer("sendBarcodeScan", "McuBarcodeScanned", "4711");
            var config = await nh.Connection.InvokeAsync<McuConfigView>("GetMcuConfig");

            Assert.Equal("4711", card.GetProperty("CardNumber").GetString());
            Assert.Equal("", card.GetProperty("LockerNumber").GetString());
            Assert.Equal("00000000004711,4711", barcode.GetProperty("Barcode").GetString());
            // The keyboard reader is not the selected barcode reader.
            Assert.False(config.IsEnabled);
        }

        [Fact]
        public async Task ScanFromTheMagneticCardUtilityHub_IsPushedToNotificationHubClients()
        {
            await using var nh = await Nh();
            await using var mcu = await HubClient.Connect(_program.ProgramUrl + "/magneticCardUtilityHub");
            var answer = new TaskCompletionSource<System.Text.Json.JsonElement>();
            using (nh.Connection.On<System.Text.Json.JsonElement>("sendCardScanResult", e => answer.TrySetResult(e)))
            {
                await mcu.Connection.InvokeAsync("NotificationReceived", new { Input = "9001" });
                Assert.Equal("9001", (await answer.Task.WaitAsync(TimeSpan.FromSeconds(20))).GetProperty("CardNumber").GetString());
            }
        }

        [Fact]
        public async Task DoAferCardScan_AnswersOnlyAnError()
        {
            await using var nh = await Nh();
            var error = await nh.Answer("sendAferCardScanResult", "DoAferCardScan", new object[] { null });
            Assert.Equal(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardReader, ErrorCodeEnum.InvalidArgument), error.GetProperty("FailureReason").GetString());

            // The virtual reader gives its feedback without an answer.
            await Assert.ThrowsAsync<TimeoutException>(() =>
                nh.Answer("sendAferCardScanResult", "DoAferCardScan", new { IsSuccess = true }).WaitAsync(TimeSpan.FromSeconds(3)));
        }

        [Fact]
        public async Task LockerTagOnTheVirtualCard_IsEmptyAndWritesSucceed()
        {
            await using var nh = await Nh();
            var locker = await nh.Answer("sendGetLockerNumberResult", "DoGetLockerNumber", new { CardNumber = "4711" });
            var write = await nh.Answer("sendWriteUserCardDateResult", "DoWriteUserCardDate",
                new { CardNumber = "4711", StartDate = new DateTime(2025, 1, 1), EndDate = new DateTime(2025, 12, 31) });
            var clear = await nh.Answer("sendClearLockerNumberResult", "DoClearLockerNumber");

            Assert.True(locker.GetProperty("Status").GetBoolean());
            Assert.Equal("", locker.GetProperty("TagValue").GetString());
            Assert.True(write.GetProperty("Status").GetBoolean());
            Assert.True(clear.GetProperty("Status").GetBoolean());
        }

        private sealed class McuConfigView
        {
            public bool IsEnabled { get; set; }
        }
    }
}
