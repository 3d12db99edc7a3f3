using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Tests.Host;
using static DeviceIntegrator.Tests.Jobs.Receipt.ReceiptJobsTests;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Drivers
{
    /// <summary>The sample data selects no ticket printer.</summary>
    [Collection(RunningProgramCollection.Name)]
    public sealed class TicketPrinterNotSelectedTests
    {
        private readonly RunningProgram _program;

        public TicketPrinterNotSelectedTests(RunningProgram program) => _program = program;

        [Fact]
        public async Task PrintTicket_WithNoTicketPrinterSelected_IsDeviceNotConnected()
        {
            await using var nh = await HubClient.Open(_program);
            await using var tph = await HubClient.Open(_program, "/ticketPrinterHub");
            // The ticket has a name, so the failure can only come from no printer being selected.
            var ticket = new { EventName = "Yoga", Number = 1 };
            var answer = await nh.Call("DoPrintTicket", "sendPrintTicketResult", ticket);
            var error = await Assert.ThrowsAsync<HubException>(() => tph.Connection.InvokeAsync("PrintTicket", ticket));

            // Both hubs report DeviceNotConnected here, unlike the blank-name case.
            var notConnected = ErrorCodes.CreateErrorCode(ErrorPrefixEnum.BookingTicketPrinter, ErrorCodeEnum.DeviceNotConnected);
            Assert.False(answer.GetProperty("Status").GetBoolean());
            Assert.Equal(notConnected, answer.GetProperty("FailureReason").GetString());
            Assert.EndsWith(notConnected, error.Message);
        }
    }

    [Collection(GateDownCollection.Name)]
    public sealed class AccessServerDownTests
    {
        private readonly GateDownProgram _program;

        public AccessServerDownTests(GateDownProgram program) => _program = program;

        [Fact]
        public async Task GateAndLockers_WithTheAccessServerDown_AnswerTheirErrors()
        {
            await using var nh = await HubClient.Open(_program);
            var gate = await nh.Call("DoManageGate", "sendManageGateResult", new { Gate = "Turnstile 1", Action = 0 });
            var lockers = await nh.Call("DoGetUsedLockers", "sendGetUsedLockersResult");

            Assert.False(gate.GetProperty("Status").GetBoolean());
            // The gate's failure is reported under the access server's prefix as
            // DeviceNotAvailable.
            Assert.Equal(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.AccessServer, ErrorCodeEnum.DeviceNotAvailable), gate.GetProperty("FailureReason").GetString());
            // The locker manager wraps the communication failure in its device exception.
            Assert.False(lockers.GetProperty("Status").GetBoolean());
            Assert.Equal(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.LockerManager, ErrorCodeEnum.Unknown), lockers.GetProperty("FailureReason").GetString());
        }
    }

    [Collection(GateDownCollection.Name)]
    public sealed class FiscalWireNonResidentTests
    {
        private readonly GateDownProgram _program;

        public FiscalWireNonResidentTests(GateDownProgram program) => _program = program;

        [Fact]
        public async Task PrintReceipt_StartingTheFiscalWireProgramForEach_GetsItsOwnNumber_AndArchivesItsAnswers()
        {
            var first = await Call(_program, "DoPrintReceipt", "sendPrintReceiptResult", Sale("FiscalWire-" + Guid.NewGuid().ToString("N")));
            var second = await Call(_program, "DoPrintReceipt", "sendPrintReceiptResult", Sale("FiscalWire-" + Guid.NewGuid().ToString("N")));

            var numbers = new[] { first, second }.Select(r => r.GetProperty("DeviceResult").GetProperty("ReceiptNumber").GetString()).ToArray();
            Assert.True(second.GetProperty("Status").GetBoolean(), second + "\n" + _program.Output);
            // The numbering continues even though the program is started anew for each receipt.
            Assert.Equal(int.Parse(numbers[0]) + 1, int.Parse(numbers[1]));
            var archive = Path.Combine(DriversProgram.FiscalWireFolder, "archive");
            // Each receipt number must appear in an archived .nrb file.
            var archived = Directory.GetFiles(archive, "*.nrb").Select(File.ReadAllText).ToArray();
            Assert.All(numbers, n => Assert.Contains(archived, a => a.Contains("Nr = " + n)));
            // The count of two assumes no other receipt in this collection has reached the
            // archive.
            Assert.Equal(2, Directory.GetFiles(archive, "*.txt").Length);
            // The answers folder must be empty after each receipt, its files moved to the archive.
            Assert.Empty(Directory.GetFiles(Path.Combine(DriversProgram.FiscalWireFolder, "answers")));
        }
    }

    [Collection(GatLockCollection.Name)]
    public sealed class GatLockerRuleTests
    {
        [Theory]
        [InlineData("GatLockXmlProtocol")]
        [InlineData("GatRelaxxXmlProtocol")]
        public async Task DetachCard_SendsLoeschen_WithTheIdTheControllerHoldsForTheLocker(string protocol)
        {
            // The test plays the controller: it holds locker 12 for card 123 (7b) under the ID 4711 and keeps each request.
            using var controller = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system pick a free port. It is read back when the program is
            // created.
            controller.Start();
            var requests = new ConcurrentQueue<string>();
            // The accept loop never exits and is not awaited. It ends with the listener.
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    using var client = await controller.AcceptTcpClientAsync();
                    using var reader = new StreamReader(client.GetStream());
                    var request = "";
                    // Lines are read until the closing tag or the end of the stream. They are
                    // joined without line breaks.
                    for (string line; !request.Contains("</GANTNER>") && (line = await reader.ReadLineAsync()) != null;) request += line;
                    requests.Enqueue(request);
                    // A request with LOESCHEN gets an empty LOESCHEN reply. Every other request
                    // gets the occupancy list.
                    var reply = request.Contains("<LOESCHEN>") ? "<LOESCHEN/>"
                        : "<BELEGUNGSLISTE><BELEGUNG><ID>4711</ID><DATENTRAEGER>7b</DATENTRAEGER><SCHRANK>12</SCHRANK>"
                          + "<DATUM_ZEIT_VON></DATUM_ZEIT_VON><DATUM_ZEIT_BIS>99991231235959</DATUM_ZEIT_BIS></BELEGUNG></BELEGUNGSLISTE>";
                    await client.GetStream().WriteAsync(Encoding.ASCII.GetBytes($"<GANTNER>{reply}</GANTNER>"));
                }
            });
            using var program = new GatLockProgram(protocol, ((IPEndPoint)controller.LocalEndpoint).Port);
            await using var nh = await HubClient.Open(program);
            // LockerId 5 matches neither the controller's ID 4711 nor locker 12. The controller
            // lists the card as 7b, which is 123 in hex.
            var detach = await nh.Call("DoDetachCard", "sendDetachCardResult", new { CardNumber = "123", LockerId = 5L, LockerNumber = "12" });

            Assert.True(detach.GetProperty("Status").GetBoolean());
            // The list is queried first, so all kept requests are searched.
            Assert.Contains(requests, r => r.Contains("<LOESCHEN>") && r.Contains("<ID>4711</ID>"));
        }

        [Fact]
        public async Task UsedLockers_OnRelaxx_LeaveOutAnOccupancyThatEndedYesterdayAfternoon()
        {
            // The test plays the controller: locker 12 is held without end, locker 13 was held till yesterday 15:00.
            var ended = DateTime.Today.AddDays(-1).AddHours(15).ToString("yyyyMMddHHmmss");
            using var controller = new TcpListener(IPAddress.Loopback, 0);
            controller.Start();
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    using var client = await controller.AcceptTcpClientAsync();
                    using var reader = new StreamReader(client.GetStream());
                    for (string request = "", line; !request.Contains("</GANTNER>") && (line = await reader.ReadLineAsync()) != null;) request += line;
                    var reply = "<BELEGUNGSLISTE>"
                        + "<BELEGUNG><ID>1</ID><DATENTRAEGER>7b</DATENTRAEGER><SCHRANK>12</SCHRANK><DATUM_ZEIT_VON></DATUM_ZEIT_VON><DATUM_ZEIT_BIS>99991231235959</DATUM_ZEIT_BIS></BELEGUNG>"
                        + $"<BELEGUNG><ID>2</ID><DATENTRAEGER>7c</DATENTRAEGER><SCHRANK>13</SCHRANK><DATUM_ZEIT_VON></DATUM_ZEIT_VON><DATUM_ZEIT_BIS>{ended}</DATUM_ZEIT_BIS></BELEGUNG>"
                        + "</BELEGUNGSLISTE>";
                    await client.GetStream().WriteAsync(Encoding.ASCII.GetBytes($"<GANTNER>{reply}</GANTNER>"));
                }
            });
            using var program = new GatLockProgram("GatRelaxxXmlProtocol", ((IPEndPoint)controller.LocalEndpoint).Port);
            await using var nh = await HubClient.Open(program);
            var used = await nh.Call("DoGetUsedLockers", "sendGetUsedLockersResult");

            Assert.True(used.GetProperty("Status").GetBoolean(), used.ToString());
            // Locker 13 is left out because its end lies before now.
            Assert.Equal(new[] { "12" }, used.GetProperty("Lockers").EnumerateArray().Select(l => l.GetProperty("LockerNumber").GetString()));
        }
    }

    [Collection(PosnetCollection.Name)]
    public sealed class PosnetPrinterTests
    {
        private readonly PosnetProgram _program;

        public PosnetPrinterTests(PosnetProgram program) => _program = program;

        [Fact]
        public async Task Receipt_IsPrintedOnThePortOfItsSetting()
        {
            var sale = Sale("Receipt-posnet-" + Guid.NewGuid().ToString("N"));
            // The system number is printed in the footer after the till and the cashier.
            sale.SystemNumber = "M1001";
            var receipt = await Call(_program, "DoPrintReceipt", "sendPrintReceiptResult", sale);

            Assert.True(receipt.GetProperty("Status").GetBoolean(), receipt + "\n" + _program.Output);
            Assert.Equal("PT12345678", receipt.GetProperty("DeviceResult").GetProperty("DeviceIdentity").GetString());
            Assert.Equal("42", receipt.GetProperty("DeviceResult").GetProperty("ReceiptNumber").GetString());
            var frames = _program.Printer.Frames;
            // The frame is index, $l, name with tax letter, CR, quantity, CR, then tax
            // letter/price/total. Here 1.00 × 3.50 = 3.50.
            Assert.Contains(frames, f => f.StartsWith("1$lWater (A)\r1.00\rA/3.50/3.50/"));
            Assert.Contains(frames, f => f.StartsWith("2$lTowel (A)\r1.00\rA/6.50/6.50/"));
            // The footer total is 3.50 + 6.50 = 10.00.
            Assert.Contains(frames, f => f.Contains("$yTill 1\rAnna\rM1001\r") && f.Contains("10.00/10.00//10.00/"));
            // Cash goes only as its own amount: no other payment counted, named or valued after it.
            Assert.StartsWith("0;0;0;0;0;0;0;1;0;0;0;0$yTill 1\rAnna\rM1001\r10.00/10.00//10.00/0.00/", Assert.Single(frames, f => f.Contains("$yTill 1\rAnna\rM1001\r")));
        }
    }

    [Collection(EpsonCollection.Name)]
    public sealed class EpsonPrinterTests
    {
        private readonly EpsonProgram _program;

        public EpsonPrinterTests(EpsonProgram program) => _program = program;

        [Fact]
        public async Task Receipt_IsPrintedAndRecorded_SoItIsNotPrintedAgain()
        {
            var sale = Sale("Receipt-epson-" + Guid.NewGuid().ToString("N"));
            sale.ClubData = new ClubData { Name = "Club 1" };
            var receipt = await Call(_program, "DoPrintReceipt", "sendPrintReceiptResult", sale);
            // This job's callback name has no "Result" suffix.
            var info = await Call(_program, "DoGetReceiptInfo", "sendGetReceiptInfo", sale.TransactionId);
            // The same transaction id again must be refused with "TP12", as it is already
            // recorded.
            var again = await Call(_program, "DoPrintReceipt", "sendPrintReceiptResult", sale);

            Assert.True(receipt.GetProperty("Status").GetBoolean(), receipt + "\n" + _program.Output);
            Assert.Equal(sale.TransactionId, info.GetProperty("DeviceResult").GetProperty("TransactionId").GetString());
            Assert.False(again.GetProperty("Status").GetBoolean());
            Assert.Equal("TP12", again.GetProperty("FailureReason").GetString());
        }

        [Fact]
        public async Task Receipt_WithALineOfTwoTaxes_CountsItsVatOnceInTheSummary()
        {
            var sale = Sale("Receipt-epson-" + Guid.NewGuid().ToString("N"));
            sale.ClubData = new ClubData { Name = "Club 1" };
            // The first line is removed, so the one remaining line carries both taxes.
            sale.Lines.RemoveAt(0);
            // 0.80 + 0.42 = 1.22 of VAT. The remaining line's 6.50 less 1.22 gives the 5.28 net.
            sale.Lines[0].Taxes = new[] { new ThermalReceiptLineTax { Name = "Spa", Value = 0.80m, CalculatedValue = 0.80m }, new ThermalReceiptLineTax { Name = "Eco", Value = 0.42m, CalculatedValue = 0.42m } };
            var receipt = await Call(_program, "DoPrintReceipt", "sendPrintReceiptResult", sale);

            Assert.True(receipt.GetProperty("Status").GetBoolean(), receipt + "\n" + _program.Output);
            // The quoted tax name picks this receipt out of the shared print folder.
            var printed = Directory.GetFiles(EpsonProgram.PrintFolder).Select(File.ReadAllText).Single(p => p.Contains("\"Spa\""));
            // Both taxes of the line fall into one summary entry, not one per tax.
            var vat = Assert.Single(JsonDocument.Parse(printed).RootElement.GetProperty("Data").GetProperty("VatSummary").EnumerateArray());
            Assert.Equal((1.22m, 5.28m), (vat.GetProperty("TotalValue").GetDecimal(), vat.GetProperty("TotalNetValue").GetDecimal()));
        }
    }

    /// <summary>An Epson program of its own, so a cash slip is its first job.</summary>
    [Collection(EpsonFreshStartCollection.Name)]
    public sealed class EpsonFreshStartTests
    {
        [Fact]
        public async Task CashDeposit_AsTheFirstJob_IsPrintedOnTheChosenPrinter()
        {
            // The program belongs to this test alone and is disposed at its end, so the deposit is
            // its first job.
            using var program = new EpsonProgram();
            var deposit = await Call(program, "DoPrintCashDeposit", "sendPrintCashDeposit",
                new ReportDto { TransactionId = "Deposit-epson-" + Guid.NewGuid().ToString("N"), TillName = "Till 1", Cashier = "Anna", Amount = 20m, Date = new DateTime(2024, 5, 1), Lines = new List<ThermalLine>() });

            Assert.True(deposit.GetProperty("Status").GetBoolean(), deposit + "\n" + program.Output);
            // The answer names the printer chosen in the settings.
            Assert.Equal("PrintFolder", deposit.GetProperty("DeviceResult").GetProperty("DeviceIdentity").GetString());
        }
    }
}
