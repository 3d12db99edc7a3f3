using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using DeviceIntegrator.Tests.Host;
using IFiscalizationControlCheckStatusHandler = SignalRHost.ReceiptPrinter.Handlers.IFiscalizationControlCheckStatusHandler;
using SignalRHost.TransactionTerminal.Factories;
using SignalRHost.TransactionTerminal.Handlers;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Payment
{
    [Collection(RunningProgramCollection.Name)]
    public sealed class PaymentRuleTests
    {
        private readonly RunningProgram _program;

        public PaymentRuleTests(RunningProgram program) => _program = program;

        /// <summary>
        /// A sale's operations are those whose ExValue1 holds its transaction id.
        /// </summary>
        private static JsonElement[] Pending(JsonElement list, string transactionId) =>
            list.GetProperty("Operations").EnumerateArray().Where(o => o.GetProperty("ExValue1").GetString() == transactionId).ToArray();

        [Theory]
        [InlineData("DoCardPayment", "sendCardPaymentResult", "Payment-S4", 8.8)]
        [InlineData("DoRefund", "sendRefundResult", "Payment-R2", 3.1)]
        public async Task PaymentPosWebRejects_IsKeptPending_UntilConfirmed(string method, string eventName, string key, decimal amount)
        {
            await using var nh = await HubClient.Open(_program);
            // The local database outlives the program, so the listing is narrowed to this payment's time.
            var since = new { From = DateTime.Now.AddSeconds(-1) };
            // No amount is sent, so the amount charged is the one PosWeb gives for the key.
            var payment = await nh.Call(method, eventName, new { TransactionId = key });
            var paymentNumber = payment.GetProperty("DeviceResult").GetProperty("PaymentNumber").GetString();

            // The card was charged (or refunded): the client hears success, and the station keeps what PosWeb refused.
            Assert.True(payment.GetProperty("Status").GetBoolean());
            // ExValue0 holds the payment number and ExValue2 the amount as text.
            var pending = Pending(await nh.Call("DoGetOperationsList", "sendGetListOperations", since), key);
            Assert.Contains(pending, o => o.GetProperty("ExValue0").GetString() == paymentNumber && decimal.Parse(o.GetProperty("ExValue2").GetString()) == amount);

            // The confirmation names both the sale and the payment number the charge returned.
            var confirm = await nh.Call("DoConfirmPayment", "sendConfirmPayment", new { TransactionId = key, PaymentNumber = paymentNumber });
            Assert.True(confirm.GetProperty("Status").GetBoolean());
            // A processed operation hides every pending one of the same sale.
            Assert.Empty(Pending(await nh.Call("DoGetOperationsList", "sendGetListOperations", new { }), key));
        }

        [Fact]
        public async Task PaymentWithAnEmptyTransactionId_FailsWithoutCharging()
        {
            await using var nh = await HubClient.Open(_program);
            // An empty transaction id fails, and CollectedAmount stays 0.
            var answer = await nh.Call("DoCardPayment", "sendCardPaymentResult", new { TransactionId = "", Amount = 5m });

            Assert.False(answer.GetProperty("Status").GetBoolean());
            Assert.Equal(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.TransactionTerminal, ErrorCodeEnum.Unknown), answer.GetProperty("FailureReason").GetString());
            Assert.Equal(0m, answer.GetProperty("DeviceResult").GetProperty("CollectedAmount").GetDecimal());
        }

        [Fact]
        public void TerminalNotSelected_IsReportedPerCall()
        {
            // A factory that returns null means no terminal is selected.
            var noTerminal = new NoTerminal();

            // The check answers inactive instead of throwing, while refund and cancel throw
            // DeviceException.
            Assert.False(new CheckTerminalHandler(noTerminal, null).Handle("Payment-S1").IsActive);
            var refund = Assert.Throws<DeviceException>(() => new RefundHandler(noTerminal, null, null, new NoFiscalization()).Handle(new RefundRequest()));
            // Only the numeric ending of the refund error's code is checked.
            Assert.EndsWith(((short)ErrorCodeEnum.DeviceNotConnected).ToString(), refund.Message);
            var cancel = Assert.Throws<DeviceException>(() => new CancelTransactionHandler(noTerminal).IsCancellationSupported());
            Assert.Equal(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.TransactionTerminal, ErrorCodeEnum.DeviceNotConnected), cancel.Message);
        }

        private sealed class NoTerminal : ITransactionTerminalFactory
        {
            public ITransactionTerminal CreateTerminal() => null;
        }

        /// <summary>
        /// A fiscalization check that does nothing.
        /// </summary>
        private sealed class NoFiscalization : IFiscalizationControlCheckStatusHandler
        {
            public void Handle()
            {
            }
        }
    }
}
