using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.FiscalizationControl;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.LocalDB;
using DeviceIntegrator.Infrastructure.LocalDB.Structure;
using DeviceIntegrator.Tests.Host;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using SignalRHost;
using SignalRHost.ReceiptPrinter.Factories;
using SignalRHost.TransactionTerminal.Handlers;
using SignalRHost.ReceiptPrinter.Handlers;
using Xunit;
using static DeviceIntegrator.Tests.Jobs.Receipt.ReceiptJobsTests;

namespace DeviceIntegrator.Tests.Jobs.Receipt
{
    /// <summary>
    /// The program is shared by every class in this collection and its local database outlives each
    /// test, so every id below is made unique.
    /// </summary>
    [Collection(RunningProgramCollection.Name)]
    public sealed class ReceiptRulesTests
    {
        private readonly RunningProgram _program;

        public ReceiptRulesTests(RunningProgram program) => _program = program;

        /// <summary>
        /// A receipt printed by a logging printer (Posnet, Epson) leaves its row in the program's local
        /// database; the row is written here the way those printers write it.
        /// </summary>
        private static void RecordPrintedReceipt(string transactionId)
        {
            // With the real file system, this row lands in the same local database that the
            // running program reads from, as the calls in the first test show.
            var factory = new DataContextFactory(new StationContextDataFilesProvider(new FileSystem()));
            using var receipts = new GenericRepository<ReceiptInfo>(factory);
            var logger = new PrintReceiptLogger(new ReceiptLoggerDto
            {
                TransactionId = transactionId, DeviceIdentity = "POSNET-123", PrintRequestTime = new DateTime(2024, 5, 1, 10, 0, 0),
                AdditionalData = new List<KeyValueStruct> { new() { Key = "ReceiptId", Value = "R-" + transactionId } },
            }, receipts);
            // The row has to exist before Write can set a field on it.
            logger.CreateReceipt();
            // The print time is what makes this row a receipt that has already been printed in the
            // checks below.
            logger.Write(x => x.PrintTime, new DateTime(2024, 5, 1, 10, 0, 5));
        }

        [Fact]
        public async Task PrintedReceipt_IsFoundByItsTransactionId_AndCannotBePrintedOrRepairedAgain()
        {
            var id = "Receipt-db-" + Guid.NewGuid().ToString("N");
            RecordPrintedReceipt(id);

            // Lookups go through the program's hub, not through the repository the row was written
            // with.
            var info = await Call(_program, "DoGetReceiptInfo", "sendGetReceiptInfo", id);
            Assert.Equal(id, info.GetProperty("DeviceResult").GetProperty("TransactionId").GetString());
            Assert.Equal("POSNET-123", info.GetProperty("DeviceResult").GetProperty("DeviceIdentity").GetString());

            var data = await Call(_program, "DoGetReceiptAdditionalData", "sendGetReceiptAdditionalData", id);
            Assert.Equal("R-" + id, data.GetProperty("Result").EnumerateArray().Single(x => x.GetProperty("Key").GetString() == "ReceiptId").GetProperty("Value").GetString());

            // A second print of a recorded transaction is refused with TP12, and so is a repair.
            var again = await Call(_program, "DoPrintReceipt", "sendPrintReceiptResult", Sale(id));
            Assert.False(again.GetProperty("Status").GetBoolean());
            Assert.Equal("TP12", again.GetProperty("FailureReason").GetString());

            var repair = await Call(_program, "DoTryRepairReceipt", "sendTryRepairReceiptResult", new RepairReceiptRequestDto { TransactionId = id });
            Assert.Equal("TP12", repair.GetProperty("FailureReason").GetString());
        }

        [Fact]
        public async Task UnknownReceipt_AnswersWithoutData()
        {
            var id = "Receipt-unknown-" + Guid.NewGuid().ToString("N");

            // An unknown id is not a failure: Status is true and the answer carries a null result
            // and an empty list.
            var info = await Call(_program, "DoGetReceiptInfo", "sendGetReceiptInfo", id);
            Assert.True(info.GetProperty("Status").GetBoolean());
            Assert.Equal(System.Text.Json.JsonValueKind.Null, info.GetProperty("DeviceResult").ValueKind);

            var data = await Call(_program, "DoGetReceiptAdditionalData", "sendGetReceiptAdditionalData", id);
            Assert.True(data.GetProperty("Status").GetBoolean());
            Assert.Equal(0, data.GetProperty("Result").GetArrayLength());
        }

        [Theory]
        [InlineData("DoGetReceiptInfo", "sendGetReceiptInfo")]
        [InlineData("DoGetReceiptAdditionalData", "sendGetReceiptAdditionalData")]
        public async Task EmptyTransactionId_IsAnInvalidArgument(string method, string reply)
        {
            // A whitespace-only id counts as empty and is answered with TP99, not with an empty
            // result.
            var answer = await Call(_program, method, reply, " ");

            Assert.False(answer.GetProperty("Status").GetBoolean());
            Assert.Equal("TP99", answer.GetProperty("FailureReason").GetString());
        }

        /// <summary>
        /// Each SendReceipt call is recorded and answered with "CC" plus the running count, so the
        /// first call returns CC1 and the second returns CC2.
        /// </summary>
        private sealed class ControlUnit : VirtualFiscalizationControl
        {
            public readonly List<SendReceiptDto> Sent = new();

            public ControlUnit() : base(null) { }

            public bool Down { get; init; }

            public override void CheckStatus()
            {
                // FC1 is thrown only when Down is set.
                if (Down) throw new DeviceException("FC1");
            }

            public override string SendReceipt(SendReceiptDto sendReceiptDto)
            {
                Sent.Add(sendReceiptDto);
                return "CC" + Sent.Count;
            }
        }

        private sealed class ControlUnitFactory(IFiscalizationControl unit) : IFiscalizationControlFactory
        {
            /// <summary>
            /// A null unit yields None, which is how these tests run without a control unit.
            /// </summary>
            public IOptional<IFiscalizationControl> Create() => unit == null ? Optional<IFiscalizationControl>.None() : Optional<IFiscalizationControl>.Some(unit);
        }

        [Fact]
        public void Registration_SendsTheSaleTotals_AndAFailedPrintIsRolledBackAsItsReverse()
        {
            var unit = new ControlUnit();
            var handler = new FiscalizationControlHandler(new ControlUnitFactory(unit));
            var sale = Sale("Receipt-fc");

            // The sale is registered first; the rollback after the failed print is the second
            // send.
            Assert.Equal("CC1", handler.Register(new FiscalizationControlRequest(sale, false)).ControlCode);
            var failed = new ReceiptResultDto { PrinterStatusDto = new PrinterStatusDto { DleStatus = DleStatus.EndOfPaper } };
            // EndOfPaper is answered with TP6 even though the rollback succeeded.
            var error = Assert.Throws<DeviceException>(() => handler.Handle(new ProcessPrintFailedRequest("CC1", sale, failed, false)));

            Assert.Equal("TP6", error.Message);
            // Both control codes are attached to the failed print's result, the sale's code first
            // and then the reverse's.
            Assert.Equal(new[] { "CC1", "CC2" }, failed.AdditionalData.Select(x => x.Value));
            // The sale is sent with a brutto total of 10, no negative total and 1.87 of VAT.
            Assert.Equal(("R-Receipt-fc", 10m, 0m, 1.87m), (unit.Sent[0].ReceiptId, unit.Sent[0].BruttoTotal, unit.Sent[0].BruttoNegativeTotal, unit.Sent[0].Vat.Single().Value));
            // The reverse flips every sign: total -10, negative total 10, VAT -1.87.
            Assert.Equal((-10m, 10m, -1.87m), (unit.Sent[1].BruttoTotal, unit.Sent[1].BruttoNegativeTotal, unit.Sent[1].Vat.Single().Value));
        }

        [Fact]
        public void ControlUnitThatIsDown_StopsPaymentsAndRefunds_BeforeTheTerminalIsAsked()
        {
            // Nothing past the status check is given: reaching it would fail otherwise than with FC1.
            var check = new FiscalizationControlCheckStatusHandler(new ControlUnitFactory(new ControlUnit { Down = true }));

            Assert.Equal("FC1", Assert.Throws<DeviceException>(() => new PayHandler(null, null, check, null).Handle(new CardPaymentDtoEx { TransactionId = "S-1001" })).Message);
            Assert.Equal("FC1", Assert.Throws<DeviceException>(() => new SignalRHost.TransactionTerminal.Handlers.RefundHandler(null, null, null, check).Handle(new RefundRequest())).Message);
        }

        [Theory]
        [InlineData(DleStatus.PrinterInOfflineMode, EnqStatus.Ok, "TP7")]
        [InlineData(DleStatus.Ok, EnqStatus.Error, "TP5")]
        public void DeviceError_WithoutAControlUnit_IsAnsweredWithItsPrinterCode(DleStatus dle, EnqStatus enq, string code)
        {
            // Without a control unit there is nothing to register or reverse, so AdditionalData
            // stays empty.
            var handler = new FiscalizationControlHandler(new ControlUnitFactory(null));
            var failed = new ReceiptResultDto { PrinterStatusDto = new PrinterStatusDto { DleStatus = dle, EnqStatus = enq } };

            var error = Assert.Throws<DeviceException>(() => handler.Handle(new ProcessPrintFailedRequest(null, Sale("Receipt-err"), failed, false)));

            // The printer status picks the code: offline DLE gives TP7 and an ENQ error gives TP5.
            Assert.Equal(code, error.Message);
            Assert.Empty(failed.AdditionalData);
        }
    }
}
