using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using DeviceIntegrator.Tests.Host;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Payment
{
    /// <summary>
    /// The card terminal jobs on the VirtualTransactionTerminal that the PosWeb stand-in selects.
    /// </summary>
    [Collection(RunningProgramCollection.Name)]
    public sealed class TerminalJobTests
    {
        private readonly RunningProgram _program;

        public TerminalJobTests(RunningProgram program) => _program = program;

        /// <summary>The last notification PosWeb accepted for the key.</summary>
        private async Task<JsonElement> Notification(string paymentKey) =>
            (await HubClient.Get(_program.PosWebUrl + "/stub/received")).GetProperty("Notifications").EnumerateArray()
            .Last(n => n.GetProperty("PaymentKey").GetString() == paymentKey);

        [Fact]
        public async Task DoCardPayment_ChargesTheSaleAmountFromPosWeb_AndNotifiesIt()
        {
            await using var nh = await HubClient.Open(_program);
            // The Amount of 1 is ignored; 23.4 is the amount PosWeb gives for Payment-S1.
            var answer = await nh.Call("DoCardPayment", "sendCardPaymentResult", new { TransactionId = "Payment-S1", Amount = 1m });

            Assert.True(answer.GetProperty("Status").GetBoolean());
            Assert.Equal(23.4m, answer.GetProperty("DeviceResult").GetProperty("CollectedAmount").GetDecimal());
            var notification = await Notification("Payment-S1");
            Assert.True(notification.GetProperty("IsSuccess").GetBoolean());
            Assert.False(notification.GetProperty("IsRefund").GetBoolean());
            Assert.Equal(23.4m, notification.GetProperty("Amount").GetDecimal());
        }

        [Fact]
        public async Task TthPayAndMultiPay_ChargeThePosWebAmounts()
        {
            await using var tth = await HubClient.Open(_program, "/transactionTerminalHub");
            // The 99 is ignored; PosWeb's 10 for Payment-S2 is charged.
            var pay = await tth.Connection.InvokeAsync<JsonElement>("Pay", new { TransactionId = "Payment-S2", Amount = 99m });
            // The 15.55 total is 10 for Payment-S2 plus 5.55 for Payment-S3.
            var multiPay = await tth.Connection.InvokeAsync<JsonElement>("MultiPay", new { TransactionIds = new[] { "Payment-S2", "Payment-S3" } });

            Assert.Equal(10m, pay.GetProperty("CollectedAmount").GetDecimal());
            // One charge of the sum, notified for each sale.
            Assert.Equal(15.55m, multiPay.GetProperty("CollectedAmount").GetDecimal());
            // Payment-S2's latest notification is the MultiPay one, carrying the whole 15.55
            // rather than its own 10.
            Assert.Equal(15.55m, (await Notification("Payment-S2")).GetProperty("Amount").GetDecimal());
            Assert.Equal(15.55m, (await Notification("Payment-S3")).GetProperty("Amount").GetDecimal());
        }

        [Fact]
        public async Task DoRefund_RefundsThePosWebAmount_ByTheSupportedAmountRefund()
        {
            await using var nh = await HubClient.Open(_program);
            var type = await nh.Call("DoGetSupportedRefundType", "sendDoGetSupportedRefundTypeResult");
            // The 1 is ignored; PosWeb's 7.25 for Payment-R1 is refunded as an amount refund.
            var refund = await nh.Call("DoRefund", "sendRefundResult", new { TransactionId = "Payment-R1", Amount = 1m });

            Assert.False(type.GetProperty("IsRefundByTransactionSupported").GetBoolean());
            Assert.True(type.GetProperty("IsAmountRefundSupported").GetBoolean());
            Assert.True(refund.GetProperty("Status").GetBoolean());
            Assert.Equal(7.25m, refund.GetProperty("DeviceResult").GetProperty("CollectedAmount").GetDecimal());
            var notification = await Notification("Payment-R1");
            Assert.True(notification.GetProperty("IsRefund").GetBoolean());
            Assert.Equal(7.25m, notification.GetProperty("Amount").GetDecimal());
        }

        [Fact]
        public async Task DoCheckCardTerminal_ReportsTheVirtualTerminalActiveButNotConfigured()
        {
            await using var nh = await HubClient.Open(_program);
            // The argument is a transaction id.
            var answer = await nh.Call("DoCheckCardTerminal", "sendCheckCardTerminalResult", "Payment-S1");

            Assert.True(answer.GetProperty("Status").GetBoolean());
            Assert.True(answer.GetProperty("IsActive").GetBoolean());
            Assert.False(answer.GetProperty("IsConfigured").GetBoolean());
        }

        [Fact]
        public async Task DailySettlementAndPreSettlement_Succeed()
        {
            await using var tth = await HubClient.Open(_program, "/transactionTerminalHub");
            Assert.True(await tth.Connection.InvokeAsync<bool>("MakeTerminalDailySettlement"));
            await using var nh = await HubClient.Open(_program);
            Assert.True((await nh.Call("DoPreSettlement", "sendPreSettlementResult")).GetProperty("Status").GetBoolean());
        }

        [Theory]
        [InlineData("sendCancelTransactionResult", "DoCancelTerminalTransaction", null)]
        [InlineData("sendDoContinueWithCustomerConfirmation", "DoContinueWithCustomerConfirmation", "ShouldPrint")]
        [InlineData("sendContinueTransactionAfterSignatureVerificationResult", "DoContinueTransactionAfterSignatureVerification", "IsValid")]
        [InlineData("sendNotifyTxStatus", "DoNotifyTxStatus", "IsValid")]
        public async Task CallsTheTerminalDoesNotSupport_AreAnsweredAsDone(string eventName, string method, string flag)
        {
            await using var nh = await HubClient.Open(_program);
            // With no flag the call takes no arguments. Otherwise it takes one object, for example
            // {"ShouldPrint":true,"TransactionId":"Payment-S1"}, passed as a JsonElement so the
            // property names reach the hub as written.
            var args = flag == null ? new object[0] : new object[] { JsonSerializer.Deserialize<JsonElement>($"{{\"{flag}\":true,\"TransactionId\":\"Payment-S1\"}}") };
            Assert.True((await nh.Call(method, eventName, args)).GetProperty("Status").GetBoolean());
            await using var tth = await HubClient.Open(_program, "/transactionTerminalHub");
            // Cancelling is answered as done even though the terminal reports that it cannot
            // cancel.
            Assert.False(await tth.Connection.InvokeAsync<bool>("IsCancellationSupported"));
        }
    }
}
