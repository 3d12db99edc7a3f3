using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using DeviceIntegrator.Devices.FiscalizationControl;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote.Commands;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Tests.Host;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Receipt
{
    /// <summary>
    /// Receipt printer jobs on VirtualPosnetThermal with VirtualFiscalizationControl, called the way the
    /// station's web client calls them.
    /// </summary>
    [Collection(RunningProgramCollection.Name)]
    public sealed class ReceiptJobsTests
    {
        private readonly RunningProgram _program;

        public ReceiptJobsTests(RunningProgram program) => _program = program;

        /// <summary>
        /// Opens a NotificationHub connection for a single call and disposes it after the reply.
        /// The helper is static and internal so other tests can use it.
        /// </summary>
        internal static async Task<JsonElement> Call(RunningProgram program, string method, string reply, params object[] args)
        {
            await using var client = await HubClient.Open(program);
            return await client.Call(method, reply, args);
        }

        /// <summary>
        /// The two lines of 3.50 and 6.50 add up to 10.00, the cash paid. Extra pairs are appended
        /// after ReceiptId ("R-" plus the id) and ReceiptCreated.
        /// </summary>
        internal static PrintReceiptDto Sale(string transactionId, params KeyValueStruct[] extra) => new()
        {
            TransactionId = transactionId,
            TillName = "Till 1",
            Cashier = "Anna",
            Lines = new List<ThermalReceiptLine>
            {
                new() { Name = "Water", Quantity = 1, Price = 3.50m, Amount = 3.50m, VatRate = "A", VatRateValue = 23, Taxes = new[] { new ThermalReceiptLineTax { Value = 23, CalculatedValue = 0.65m } } },
                new() { Name = "Towel", Quantity = 1, Price = 6.50m, Amount = 6.50m, VatRate = "A", VatRateValue = 23, Taxes = new[] { new ThermalReceiptLineTax { Value = 23, CalculatedValue = 1.22m } } },
            },
            PaymentMethods = new List<ThermalPaymentMethodInfo> { new() { PaymentMethod = ThermalPaymentMethod.Cash, Value = 10m } },
            AdditionalData = new List<KeyValueStruct> { new() { Key = "ReceiptId", Value = "R-" + transactionId }, new() { Key = "ReceiptCreated", Value = "2024-05-01 10:00:00" } }
                .Concat(extra).ToList(),
        };

        /// <summary>
        /// A report with no lines.
        /// </summary>
        private static ReportDto Report(string transactionId, decimal amount) => new()
        {
            TransactionId = transactionId, TillName = "Till 1", Cashier = "Anna", ShiftName = "Morning", Amount = amount, Date = new DateTime(2024, 5, 1),
            Lines = new List<ThermalLine>(),
        };

        /// <summary>
        /// Single throws when the key is missing or appears more than once.
        /// </summary>
        private static string Value(JsonElement additionalData, string key) =>
            additionalData.EnumerateArray().Single(x => x.GetProperty("Key").GetString() == key).GetProperty("Value").GetString();

        /// <summary>
        /// The kind is sent as its numeric value.
        /// </summary>
        private async Task<JsonElement[]> Operations(short kind)
        {
            var list = await Call(_program, "DoGetOperationsList", "sendGetListOperations", new { OperationKind = kind });
            Assert.True(list.GetProperty("Status").GetBoolean());
            return list.GetProperty("Operations").EnumerateArray().ToArray();
        }

        [Fact]
        public async Task PrintReceipt_AndItsCopy_AreMarked_AndTheOriginalIsRecorded()
        {
            // A new Guid per run keeps the id unique, since the local database outlives the
            // program.
            var id = "Receipt-" + Guid.NewGuid().ToString("N");

            var original = await Call(_program, "DoPrintReceipt", "sendPrintReceiptResult", Sale(id));
            Assert.True(original.GetProperty("Status").GetBoolean(), original.ToString());
            Assert.Equal("VirtualPosnetThermal", original.GetProperty("DeviceResult").GetProperty("DeviceIdentity").GetString());
            Assert.Equal("False", Value(original.GetProperty("DeviceResult").GetProperty("AdditionalData"), "IsCopy"));

            // The copy reuses the same transaction id, so the single match below shows the copy
            // added no record.
            var copy = await Call(_program, "DoPrintReceipt", "sendPrintReceiptResult",
                Sale(id, new KeyValueStruct { Key = "IsCopy", Value = "true" }, new KeyValueStruct { Key = "ReceiptNumber", Value = "000000" }));
            Assert.True(copy.GetProperty("Status").GetBoolean(), copy.ToString());
            Assert.Equal("True", Value(copy.GetProperty("DeviceResult").GetProperty("AdditionalData"), "IsCopy"));

            // Only the original is recorded as a receipt print (OperationKind.ReceiptPrint) under its transaction id.
            var printed = (await Operations(1)).Where(o => o.GetProperty("ExValue1").GetString() == id).ToArray();
            Assert.Equal("000000", Assert.Single(printed).GetProperty("ExValue0").GetString());
        }

        [Fact]
        public async Task PrintRefund_PrintsOnTheVirtualPrinter()
        {
            var refund = await Call(_program, "DoPrintRefund", "sendPrintRefundResult", Sale("Receipt-refund-" + Guid.NewGuid().ToString("N")));

            Assert.True(refund.GetProperty("Status").GetBoolean(), refund.ToString());
            Assert.Equal("VirtualPosnetThermal", refund.GetProperty("DeviceResult").GetProperty("DeviceIdentity").GetString());
        }

        [Fact]
        public async Task TryRepairReceipt_ForAReceiptNeverPrinted_EchoesTheTransactionAsNotRepaired()
        {
            var id = "Receipt-repair-" + Guid.NewGuid().ToString("N");

            // The id was never printed, so there is nothing to repair; the id is still echoed
            // back.
            var repair = await Call(_program, "DoTryRepairReceipt", "sendTryRepairReceiptResult", new RepairReceiptRequestDto { TransactionId = id });

            Assert.False(repair.GetProperty("Status").GetBoolean());
            Assert.Equal(id, repair.GetProperty("DeviceResult").GetProperty("TransactionId").GetString());
        }

        [Fact]
        public async Task CloseFiscalDay_SettlesTheTerminal_AndPrintsTheDayReport()
        {
            var day = await Call(_program, "DoCloseFiscalDay", "sendCloseFiscalDayResult", Report("Receipt-day", 0));

            Assert.True(day.GetProperty("Status").GetBoolean(), day.ToString());
            Assert.True(day.GetProperty("ElavonPackageSent").GetBoolean());
            Assert.Equal("VirtualPosnetThermal", day.GetProperty("DeviceResult").GetProperty("DeviceIdentity").GetString());
        }

        [Theory]
        [InlineData("DoCloseFiscalShift", "sendCloseFiscalShiftResult")]
        [InlineData("DoPrintFiscalState", "sendPrintFiscalStateResult")]
        [InlineData("DoPrintUserConfirmation", "sendPrintUserConfirmationResult")]
        public async Task Reports_ArePrintedOnTheSelectedPrinter(string method, string reply)
        {
            // All three methods take the same report and are expected to print on
            // VirtualPosnetThermal.
            var report = await Call(_program, method, reply, Report("Receipt-report", 0));

            Assert.True(report.GetProperty("Status").GetBoolean(), report.ToString());
            Assert.Equal("VirtualPosnetThermal", report.GetProperty("DeviceResult").GetProperty("DeviceIdentity").GetString());
        }

        [Theory]
        [InlineData("DoPrintCashDeposit", "sendPrintCashDeposit", 120.5)]
        [InlineData("DoPrintCashWithdraw", "sendPrintCashWithdraw", 75.25)]
        public async Task CashMovement_IsPrinted_AndRecordedWithItsAmount(string method, string reply, double amount)
        {
            var id = "Receipt-cash-" + Guid.NewGuid().ToString("N");

            var slip = await Call(_program, method, reply, Report(id, (decimal)amount));

            Assert.True(slip.GetProperty("Status").GetBoolean(), slip.ToString());
            var recorded = (await Operations(2)).Single(o => o.GetProperty("ExValue1").GetString() == id);
            // The recorded ExValue0 is parsed with the current culture.
            Assert.Equal((decimal)amount, decimal.Parse(recorded.GetProperty("ExValue0").GetString(), System.Globalization.CultureInfo.CurrentCulture));
        }

        [Fact]
        public async Task PrinterState_Drawer_Identity_AndPorts_Answer()
        {
            var fiscalized = await Call(_program, "DoCheckIsFiscalized", "sendCheckIsFiscalizedResult");
            Assert.True(fiscalized.GetProperty("Result").GetBoolean());

            var identity = await Call(_program, "DoGetReceiptPrinterIdentity", "sendReceiptPrinterIdentityResult");
            Assert.Equal("VirtualPosnetThermal", identity.GetProperty("Identity").GetString());

            foreach (var (method, reply) in new[] { ("DoOpenCashDrawer", "sendOpenCashDrawerResult"), ("DoOpenReceiptPrinterPort", "sendOpenReceiptPrinterPortResult"), ("DoCloseReceiptPrinterPort", "sendCloseReceiptPrinterPortResult") })
            {
                Assert.True((await Call(_program, method, reply)).GetProperty("Status").GetBoolean(), method);
            }
        }

        /// <summary>
        /// The minimal settings the remote printer connection chain needs.
        /// </summary>
        private sealed record RemoteSettings(string Ip, int Port) : IRemoteFiscalPrinterSettings;

        [Fact]
        public void ReceiptPrinterHub_AnswersAnotherStationsRemotePrinter()
        {
            // Another station's RemoteFiscalPrinter reaches this one by its network address (loopback is refused).
            var address = Dns.GetHostAddresses(Dns.GetHostName()).First(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
            // The port is taken from this program's own URL. The First call above throws when the
            // machine has no non-loopback IPv4 address.
            var remote = new RemotePrinterCommandExecutor(new RemotePrinterConnection(
                new RemotePrinterHubConnectionProvider(new RemoteSettings(address.ToString(), new Uri(_program.ProgramUrl).Port))));
            var id = "Receipt-remote-" + Guid.NewGuid().ToString("N");

            // Execute is synchronous.
            Assert.True(remote.Execute<bool>(new RemoteCommand(RemoteMethod.CanPrintCopy)));
            var receipt = remote.Execute<PrintReceiptDto, ReceiptResultDto>(new RemoteCommand<PrintReceiptDto>(Sale(id), RemoteMethod.PrintReceipt));
            Assert.True(receipt.IsSuccess);
            Assert.Equal("False", receipt.AdditionalData.Single(x => x.Key == "IsCopy").Value);
            // GetReceiptInfo with an empty string must fail, with TP99 in the message.
            Assert.Contains("TP99", Assert.ThrowsAny<Exception>(() => remote.Execute<string, object>(new RemoteCommand<string>("", RemoteMethod.GetReceiptInfo))).Message);
        }

        [Fact]
        public async Task RegisterReceipt_OnTheVirtualControlUnit_GivesNoControlCode_AndANullReceiptIsAFiscalizationError()
        {
            await using var client = await HubClient.Open(_program, "/fiscalizationControlHub");
            var connection = client.Connection;

            var code = await connection.InvokeAsync<string>("RegisterReceipt",
                new SendReceiptDto { ReceiptId = "Receipt-FC-1", ReceiptDate = "20240501100000", BruttoTotal = 10m });
            // The virtual control unit returns no control code.
            Assert.Null(code);

            // The cast makes null go through as a single SendReceiptDto argument. The hub's
            // failure reaches the client as a HubException.
            var error = await Assert.ThrowsAsync<HubException>(() => connection.InvokeAsync<string>("RegisterReceipt", (SendReceiptDto)null));
            Assert.Contains("FC100", error.Message);
        }
    }
}
