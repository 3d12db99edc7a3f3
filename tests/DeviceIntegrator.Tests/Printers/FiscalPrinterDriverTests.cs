/*
 * Tests the fiscal printer drivers: the Datecs FP550 command factory and sender, the CHD
 * file-exchange printer, and the remote printer connection. The Datecs sender runs against the
 * private Processes and Exited fakes instead of a real wrapper. The CHD tests play the device on a
 * background task that watches the temp folder for command files and writes the result files the
 * printer waits for. Each test instance gets its own random CHD folder, which Dispose deletes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using DeviceIntegrator.Devices.ReceiptPrinter;
using DeviceIntegrator.Devices.ReceiptPrinter.Chd;
using DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FP550;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote;
using DeviceIntegrator.Infrastructure.Validation;
using DeviceIntegrator.Infrastructure.Wrappers;
using DeviceIntegrator.Infrastructure.Wrappers.Process;
using Xunit;

namespace DeviceIntegrator.Tests.Printers
{
    public class FiscalPrinterDriverTests : IDisposable
    {
        private readonly string _chdFolder = Path.Combine(Path.GetTempPath(), "di-chd-tests-" + Path.GetRandomFileName());

        /// <summary>
        /// Registers the code-page encodings provider, which .NET needs before Encoding.GetEncoding
        /// can return legacy code pages.
        /// </summary>
        public FiscalPrinterDriverTests() => System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

        /// <summary>
        /// xUnit builds a new instance for each test case, so each case deletes only its own
        /// folder.
        /// </summary>
        public void Dispose()
        {
            if (Directory.Exists(_chdFolder))
                Directory.Delete(_chdFolder, true);
        }

        [Fact]
        public void DatecsReceipt_SplitsLongNames_AndPaysCashCardThenTheRestAsOther()
        {
            // The double quotes and the length test the factory's cleaning and its line split.
            var name = "Annual \"gold\" membership with sauna, pool and personal trainer";
            var commands = new DatecsFP550CommandFactory().CreateReceiptCommand(new PrintReceiptDto
            {
                Lines = new[] { new ThermalReceiptLine { Name = name, Price = 15m, Quantity = 2, VatRate = "B" } },
                PaymentMethods = new[]
                {
                    new ThermalPaymentMethodInfo { PaymentMethod = ThermalPaymentMethod.Cash, Value = 10m },
                    new ThermalPaymentMethodInfo { PaymentMethod = ThermalPaymentMethod.Card, Value = 15m }
                },
                TotalCashPaid = 20m
            });

            // Traced: the quotes are dropped and the name breaks after its 42nd character
            // ("...pool an"). Price 15 times 2 gives 30. The cash line carries TotalCashPaid (20),
            // not the cash method's 10. The card line carries 15. The remaining 30 - 10 - 15 = 5
            // goes out as I5.00.
            Assert.Equal(new[]
            {
                "48 1,0000,0001,I",
                "49 Annual gold membership with sauna, pool an\nd personal trainer\tB15.00*2",
                "53 \tP20.00", "53 \tC15.00", "53 \tI5.00", "56 "
            }, commands.Select(c => $"{c.Command} {c.Parameters}"));
        }

        /// <summary>
        /// Exit codes above 1000000 lose that offset (1000042 gives 42), small positive ones come
        /// back negative with it added (5 gives -1000005), and negative ones pass through.
        /// </summary>
        [Theory]
        [InlineData(1000042, 42)]
        [InlineData(5, -1000005)]
        [InlineData(-3, -3)]
        public void DatecsSender_PassesPortBaudAndQuotedCommands_AndMapsTheWrapperExitCode(int exitCode, int expected)
        {
            var processes = new Processes(exitCode);
            var result = new DatecsFP550CommandSender(new DatecsSettings(), processes)
                .SendCommand(new[] { new DatecsFP550Command(49, "Tea \"green\"\tA1.00*1"), new DatecsFP550Command(56, "") });

            // The arguments are the port, then the baud as "9600,n,8,1", then each command number
            // and its parameters in double quotes. Quotes inside the parameters are removed, and
            // an empty parameter becomes "".
            Assert.Equal(("FP550Wrapper.exe", "3 9600,n,8,1 49 \"Tea green\tA1.00*1\" 56 \"\" ", expected),
                (processes.Started.FileName, processes.Started.Arguments, result));
        }

        [Fact]
        public void DatecsSender_WhoseWrapperDoesNotExitInTime_StopsItAndFails()
        {
            // With exits false, WaitForExit reports a timeout, so the sender must kill the
            // process.
            var processes = new Processes(0, exits: false);
            var sender = new DatecsFP550CommandSender(new DatecsSettings(), processes);

            // Assert.Throws needs exactly System.Exception, not a subclass.
            Assert.Throws<Exception>(() => sender.SendCommand(new[] { new DatecsFP550Command(56, "") }));
            Assert.True(processes.Process.Killed);
        }

        /// <summary>
        /// For CHDLatvia, a non-zero ResultCode makes the ErrorCode the status, and a file with no
        /// codes gives -1. For FPrintBulgaria, a later line with a non-zero fourth field turns the
        /// report into an error.
        /// </summary>
        [Theory]
        [InlineData(CHDProtocol.CHDLatvia, "[CHD_FDRV]\r\nResultCode = 0\r\nErrorCode = 0\r\n", false, 0, null)]
        [InlineData(CHDProtocol.CHDLatvia, "ResultCode = 101\nErrorCode = 201\n", true, 201, "Receipt paper end")]
        [InlineData(CHDProtocol.CHDLatvia, "Message = busy\n", true, -1, null)]
        [InlineData(CHDProtocol.FPrintBulgaria, "1,0,0042,0,Ok;\n", false, 0, null)]
        [InlineData(CHDProtocol.FPrintBulgaria, "1,0,0042,0,Ok;\n1,0,0043,7,Err;\n", true, 1, "Input file syntax error")]
        public void ChdResultFile_DecidesTheReportOutcome_PerProtocol(CHDProtocol protocol, string content, bool error, int code, string message)
        {
            var dir = _chdFolder;
            Directory.CreateDirectory(Path.Combine(dir, "Archive"));
            Directory.CreateDirectory(Path.Combine(dir, "out"));
            // The printer reads the result file name from this ini in its ExecPath.
            File.WriteAllText(Path.Combine(dir, "chd_fdrv.ini"), "ResultFileName = result.res\r\n");
            var printer = new ChdPrinter(new ReceiptSettings(), new FileSystem(), new ChdSettings(dir, protocol), new Time());
            // Plays the device: it polls every 20 ms for the first command file, then answers
            // under the same name with "command" replaced by "result" and a .res extension.
            var device = Task.Run(() =>
            {
                string command;
                while ((command = Directory.GetFiles(dir, "command_*.txt").FirstOrDefault()) == null)
                    Thread.Sleep(20);
                var resultName = Path.GetFileNameWithoutExtension(command).Replace("command", "result") + ".res";
                // FPrintBulgaria results go into the out subfolder, CHDLatvia results into the
                // folder itself.
                File.WriteAllText(Path.Combine(protocol == CHDProtocol.FPrintBulgaria ? Path.Combine(dir, "out") : dir, resultName), content);
            });

            var result = protocol == CHDProtocol.FPrintBulgaria
                ? printer.PrintCashDeposit(new ReportDto { Amount = 5m })
                : printer.PrintShiftReport(new ReportDto());
            device.Wait();

            // A null PrinterStatus counts as error code 0 with no message.
            Assert.Equal((error, code, message), (result.ErrorOccurred, result.PrinterStatus?.ErrorCode ?? 0, result.PrinterStatus?.ErrorMessage));
        }

        [Fact]
        public void ChdReports_GivenInTheSameSecond_EachGetTheirOwnResult()
        {
            var dir = _chdFolder;
            Directory.CreateDirectory(Path.Combine(dir, "Archive"));
            File.WriteAllText(Path.Combine(dir, "chd_fdrv.ini"), "ResultFileName = result.res\r\n");
            var printer = new ChdPrinter(new ReceiptSettings(), new FileSystem(), new ChdSettings(dir, CHDProtocol.CHDLatvia), new Time());
            using var stop = new CancellationTokenSource();
            // Answers every command file that has no result yet, until cancelled. The result is
            // keyed only by the command file's name, so two reports both succeed only if each
            // writes a command file with its own name.
            var device = Task.Factory.StartNew(() =>
            {
                while (!stop.IsCancellationRequested)
                {
                    foreach (var command in Directory.GetFiles(dir, "command_*.txt"))
                    {
                        var result = Path.Combine(dir, Path.GetFileNameWithoutExtension(command).Replace("command", "result") + ".res");
                        if (!File.Exists(result))
                            File.WriteAllText(result, "ResultCode = 0\nErrorCode = 0\n");
                    }
                    Thread.Sleep(20);
                }
            }, TaskCreationOptions.LongRunning);

            // Both reports run at once on their own threads, so their command files can be created
            // within the same second.
            var reports = Enumerable.Range(0, 2)
                .Select(_ => Task.Factory.StartNew(() => printer.PrintShiftReport(new ReportDto()), TaskCreationOptions.LongRunning)).ToArray();
            // The 30 second bound makes a report that never gets its result fail the test instead
            // of hanging it. The device loop is stopped only after that.
            var finished = Task.WaitAll(reports, TimeSpan.FromSeconds(30));
            stop.Cancel();
            device.Wait();

            Assert.True(finished);
            Assert.All(reports, report => Assert.False(report.Result.ErrorOccurred));
        }

        [Theory]
        [InlineData("", typeof(ContractValidationException), "Remote fiscal printer IP is empty.")]
        [InlineData("127.0.0.1", typeof(ContractValidationException), "Loopback IP is not allowed.")]
        [InlineData("printer-1", typeof(FormatException), null)]
        [InlineData("0.0.0.0", typeof(Exception), "Remote printer hub connection is disconnected. Will reconnect on next request.")]
        public void RemotePrinter_CallWithABadOrUnreachableAddress_FailsWithTheCause(string ip, Type error, string message)
        {
            // A freshly freed port, so nothing listens even when the address passes validation.
            var connection = new RemotePrinterConnection(new RemotePrinterHubConnectionProvider(new RemoteSettings(ip, FreePort())));

            var thrown = Assert.ThrowsAny<Exception>(() => connection.Invoke<bool>("OpenCashDrawer", null));

            Assert.IsType(error, thrown);
            if (message != null)
                Assert.Equal(message, thrown.Message);
        }

        private static int FreePort()
        {
            // Port 0 lets the OS pick a free loopback port, which is released again before it is
            // returned.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private sealed class DatecsSettings : IDatecsFP550PrinterSettings
        {
            public int Port => 3;
            public int BaudRate => 9600;
        }

        /// <summary>
        /// Records the ProcessStartInfo the sender builds and hands back an Exited fake with the
        /// configured exit code.
        /// </summary>
        private sealed class Processes(int exitCode, bool exits = true) : IProcessManager
        {
            public ProcessStartInfo Started { get; private set; }
            public Exited Process { get; private set; }
            public IProcess Create(string path, string separator = " ", params string[] args) => throw new NotSupportedException();
            public IProcess Create(ProcessStartInfo info) { Started = info; return Process = new Exited(exitCode, exits); }
            public bool IsProcessRunning(string processName) => false;
        }

        private sealed class Exited(int exitCode, bool exits) : IProcess
        {
            public int BasePriority => 0;
            public int ExitCode => exitCode;
            public DateTime ExitTime => DateTime.Now;
            public int HandleCount => 0;
            public int Id => 1;
            public string MachineName => ".";
            public string ProcessName => "FP550Wrapper";
            public bool EnableRaisingEvents { get; set; }
            event EventHandler IProcess.Exited { add { } remove { } }
            public bool HasExited() => true;
            public void Close() { }
            public bool Killed { get; private set; }
            /// <summary>
            /// Returns the configured flag whatever the timeout, and Kill only records that it was
            /// called.
            /// </summary>
            public bool WaitForExit(int milliseconds) => exits;
            public void Kill() => Killed = true;
            public void Dispose() { }
        }

        private sealed class ReceiptSettings : IReceiptPrinterSettings
        {
            public string SelectedPrinter => "ChdPrinter";
            public bool ProcessRefundWhenNotSupportedByPrinter => false;
            public bool FileSave => false;
            public string ReceiptFilePath => "";
        }

        /// <summary>
        /// ExecPath is the folder where the printer writes its command files and looks for result
        /// files.
        /// </summary>
        private sealed class ChdSettings(string dir, CHDProtocol protocol) : IChdPrinterSettings
        {
            public string CommandFileName => "command";
            public string ExecPath => dir;
            public string IniFileName => "";
            public string CardMapping => "CARD";
            public CHDProtocol Protocol => protocol;
        }

        private sealed class RemoteSettings(string ip, int port) : IRemoteFiscalPrinterSettings
        {
            public string Ip => ip;
            public int Port => port;
        }
    }
}
