/*
 * Checks the byte and file formats the printer drivers produce: POSNET thermal frames built in
 * memory, FiscalWire sale commands written to a command file, FiscalWire payment and
 * end-of-receipt commands mapped back to their types, and RDLC print jobs written as JSON files.
 * The file-based tests share one temporary directory, `Dir`, which the `CommandFiles` and
 * `PrintSettings` settings classes point the drivers at. xUnit creates a fresh instance for each
 * test and disposes it afterwards, so the directory is deleted after every test. A test that needs
 * it must recreate it first, as `CommandFiles` does in its constructor.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using DeviceIntegrator.Devices.RdlcPrinting;
using DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire;
using DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.CommandFactories;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal;
using DeviceIntegrator.Devices.TicketPrinter.Dto;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DeviceIntegrator.Tests.Printers
{
    public class PrinterProtocolTests : IDisposable
    {
        /// <summary>
        /// The field is static, so every test in the class uses the same randomly named folder
        /// under the system temp path for the whole run.
        /// </summary>
        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "di-printer-tests-" + Path.GetRandomFileName());

        public void Dispose()
        {
            // The check is needed because the POSNET and mapping tests never create the folder.
            if (Directory.Exists(Dir))
                Directory.Delete(Dir, true);
        }

        [Theory]
        [InlineData("#n", false, "1B 50 23 6E 1B 5C")]
        [InlineData("0$e", true, "1B 50 30 24 65 38 45 1B 5C")]
        [InlineData("ą", true, "1B 50 86 37 39 1B 5C")]
        public void PosnetFrame_WrapsMappedBodyInEscPAndEscBackslash_WithXorChecksumAsTwoHexDigits(string body, bool checksum, string frame)
        {
            // Each frame byte is rendered as two uppercase hex digits and joined with spaces, so
            // it can be compared with the `InlineData` strings.
            Assert.Equal(frame, string.Join(" ", ThermalCommandHelper.CreateCommand(body, checksum).Select(b => b.ToString("X2"))));
        }

        /// <summary>
        /// The cases expect the price rounded to two decimals (2.345 gives "2.35", 10 gives
        /// "10.00") and the quantity kept as given (0.125 stays "0.125"). They also expect the VAT
        /// letters B and X to give different rate fields.
        /// </summary>
        [Theory]
        [InlineData(2.345, "B", "S,1,______,_,__;Coffee;2.35;1;1;1;2;0;0;")]
        [InlineData(10, "X", "S,1,______,_,__;Coffee;10.00;1;1;1;1;0;0;")]
        [InlineData(10, "X", "S,1,______,_,__;Coffee;10.00;0.125;1;1;1;0;0;", 0.125)]
        public void FiscalWireCommandFile_HoldsOneSaleLinePerReceiptLine(decimal price, string vatRate, string line, double quantity = 1)
        {
            var commands = new SaleCommandFactory().Create(new PrintReceiptDto
            {
                Lines = new[] { new ThermalReceiptLine { Name = "Coffee", Price = price, Quantity = (decimal)quantity, VatRate = vatRate } }
            });
            var path = new CommandsFileBuilder(new FileSystem(), new CommandFiles()).CreateFile(commands);

            // The path is composed from the test settings as the directory, the name "cmd" and the
            // extension "txt".
            Assert.Equal(Path.Combine(Dir, "cmd.txt"), path);
            Assert.Equal(new[] { line }, File.ReadAllLines(path));
        }

        [Fact]
        public void FiscalWirePaymentAndEndOfReceiptLines_AreMappedToTheirCommands()
        {
            // Each command is built and then classified by `FiscalWireCommands.Map`, so the test
            // checks that building and mapping agree.
            Assert.Equal(FiscalWireCommands.Type.Payment, FiscalWireCommands.Map(new EcrPaymentCommand(new PaymentCode(1), new Sum(10m)).Build()));
            Assert.Equal(FiscalWireCommands.Type.EndOfReceipt, FiscalWireCommands.Map(new EcrEndOfReceiptCommand().Build()));
        }

        [Fact]
        public void RdlcPrint_LandsAsJsonWithReportNameDataAndCopies()
        {
            // Only the file name of this full path is expected to appear in the JSON "Report"
            // field.
            var report = new ReportInfo { Path = "/station/RdlcFiles/Ticket.rdlc" };
            report.DataSources.Add("TicketData", new ReportBinding(new TicketInfo { EventName = "Yoga", Number = 7 }));

            new RdlcPrintManager(new PrintSettings()).Print("EPSON TM", report, PageSetup.ReceiptConfig, 2);

            // The job file's name starts with the printer name and a dash. `Single` fails the test
            // unless exactly one such file was written.
            var json = JObject.Parse(File.ReadAllText(Directory.GetFiles(Dir, "EPSON TM-*.json").Single(), Encoding.UTF8));
            Assert.Equal(("Ticket.rdlc", "EPSON TM", 2, "Yoga", 7),
                ((string)json["Report"], (string)json["Printer"], (int)json["Copies"], (string)json["Data"]["TicketData"]["EventName"], (int)json["Data"]["TicketData"]["Number"]));
        }

        private sealed class CommandFiles : ICommandFilesSettings
        {
            /// <summary>
            /// Recreating the folder here matters because the previous test's `Dispose` may have
            /// deleted it.
            /// </summary>
            public CommandFiles() => Directory.CreateDirectory(Dir);
            public string CommandFileDirectory => Dir;
            public string CommandFileName => "cmd";
            public string CommandFileExtension => "txt";
        }

        private sealed class PrintSettings : IRdlcPrintSettings
        {
            public string PrintFolder => Dir;
        }
    }
}
