using System.Linq;
using System.Threading.Tasks;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Tests.Host;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Payment
{
    [Collection(PCEftposCollection.Name)]
    public sealed class PCEftposJobTests
    {
        private readonly PCEftposProgram _program;

        public PCEftposJobTests(PCEftposProgram program) => _program = program;

        [Fact]
        public async Task PaymentPreSettlementAndSettlement_RunOnTheTerminalLoggedOnAtStart()
        {
            await using var nh = await HubClient.Open(_program);
            await using var tth = await HubClient.Open(_program, "/transactionTerminalHub");
            var payment = await nh.Call("DoCardPayment", "sendCardPaymentResult", new { TransactionId = "Payment-S1", Amount = 1m });
            var display = nh.Listen("sendTransactionStatus");
            var preSettlement = await nh.Call("DoPreSettlement", "sendPreSettlementResult");
            Assert.True(await tth.Connection.InvokeAsync<bool>("MakeTerminalDailySettlement"));

            Assert.True(payment.GetProperty("Status").GetBoolean());
            Assert.Equal(23.4m, payment.GetProperty("DeviceResult").GetProperty("CollectedAmount").GetDecimal());
            Assert.True(preSettlement.GetProperty("Status").GetBoolean());
            // The client's display event during the pre-settlement reaches the caller.
            Assert.Equal("SETTLEMENT IN PROGRESS", (await display.WaitAsync(System.TimeSpan.FromSeconds(5))).GetProperty("AdditionalText").GetString());
            // Set dialog and logon at start, the sale's amount in cents, then for each settlement a status
            // enquiry, the settlement with its subcode (P: pre-settlement, S: daily) and the dialog set again.
            var requests = _program.Client.Requests.ToArray();
            Assert.Equal(new[] { "2 ", "G ", "M0", "K0", "PP", "2 ", "K0", "PS", "2 " }, requests.Select(r => r.Substring(4, 2)));
            Assert.Equal("000002340", requests[2].Substring(20, 9));

            // A later settlement the client leaves unanswered fails; the earlier one's success is not reported again.
            _program.Client.AnswersSettlements = false;
            var unanswered = await tth.Connection.InvokeAsync<bool>("MakeTerminalDailySettlement");
            _program.Client.AnswersSettlements = true;
            Assert.False(unanswered);
        }
    }

    [Collection(StripeCollection.Name)]
    public sealed class StripeJobTests
    {
        private readonly StripeProgram _program;

        public StripeJobTests(StripeProgram program) => _program = program;

        [Fact]
        public async Task StripeApiUnreachable_StatusAndPaymentAnswerFailure()
        {
            await using var nh = await HubClient.Open(_program);
            var check = await nh.Call("DoCheckCardTerminal", "sendCheckCardTerminalResult", "Payment-S1");
            var payment = await nh.Call("DoCardPayment", "sendCardPaymentResult", new { TransactionId = "Payment-S1" });

            Assert.False(check.GetProperty("Status").GetBoolean());
            Assert.Equal(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.TransactionTerminal, ErrorCodeEnum.DeviceNotAvailable), check.GetProperty("FailureReason").GetString());
            // The payment the API refused is answered at once as not processed, without waiting for a status.
            Assert.False(payment.GetProperty("Status").GetBoolean());
            Assert.Equal(nameof(TransactionStatusOut.NotProcessed), payment.GetProperty("DeviceResult").GetProperty("TransactionStatus").GetString());
            Assert.Contains("Error processing transaction Payment-S1", _program.Output);
        }
    }
}
