using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal;
using DeviceIntegrator.Tests.Host;
using SerialDevice;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Drivers
{
    /// <summary>
    /// The program with the EpsonTicketPrinter (printing into a temp print folder), the AccessServer and
    /// AccessServerLockerManager on the GateService stand-in, the PocketKeyReader on its stand-in (card
    /// 04A1B2C3 on it), the BenefitReader on the SerialDevice stand-in, linked as COM87 in the
    /// program's working folder, the ComboCSLRDocumentScanner reading <see cref="Document"/> and the
    /// FiscalWireDatecsRomaniaPrinter on the resident fiscalwire stand-in in a temp folder.
    /// </summary>
    public sealed class DriversProgram : RunningProgram, IDisposable
    {
        public const int ComPort = 87;
        private static readonly int GatePort = FreePort();
        private static readonly int PocketKeyPort = FreePort();
        public static readonly string PrintFolder = Path.Combine(Path.GetTempPath(), "drivers-prints-" + Guid.NewGuid().ToString("N"));
        public static readonly string Document = Path.Combine(Path.GetTempPath(), $"drivers-document-{Guid.NewGuid():N}.json");
        internal static readonly string FiscalWireFolder = Path.Combine(Path.GetTempPath(), "drivers-fiscalwire-" + Guid.NewGuid().ToString("N"));

        public DriversProgram() : base(Data(GatePort), new Dictionary<string, string>
            {
                ["DEVICE_INTEGRATOR_PRINT_FOLDER"] = PrintFolder,
                ["DOCUMENT_SCANNER_STANDIN_DOCUMENT"] = Document,
            },
            ("GateService", $"--urls {GateUrl}"),
            ("PocketKeyReader", $"--port {PocketKeyPort} --card 04A1B2C3"),
            ("SerialDevice", $"--link \"{Link}\""),
            ("FiscalWire/fiscalwire", $"--commands {FiscalWireFolder}/commands.inp --answers {FiscalWireFolder}/answers"))
        {
        }

        private static string Link => Path.Combine(BuildFolder("002_DeviceIntegrator"), "COM" + ComPort);

        void IDisposable.Dispose()
        {
            Dispose();
            File.Delete(Link);
            foreach (var folder in new[] { PrintFolder, FiscalWireFolder }.Where(Directory.Exists))
            {
                Directory.Delete(folder, true);
            }
        }

        public static string GateUrl => "http://127.0.0.1:" + GatePort;

        /// <summary>A line to the PocketKey stand-in (card, remove, finger, drop).</summary>
        public void PocketKey(string line) => StandIn(1).StandardInput.WriteLine(line);

        /// <summary>A line to the serial device stand-in (benefit, hex, text).</summary>
        public void Serial(string line) => StandIn(2).StandardInput.WriteLine(line);

        /// <summary>The data file with the stand-ins' ports filled in, the access server on gatePort.</summary>
        internal static string Data(int gatePort) =>
            TestDataFile("Jobs/Drivers/posweb.drivers.json", ("GatePort", gatePort), ("PocketKeyPort", PocketKeyPort), ("ComPort", ComPort),
                ("FiscalWireFolder", FiscalWireFolder), ("FiscalWireExecutable", Path.Combine(BuildFolder(Path.Combine("stubs", "FiscalWire")), "fiscalwire")));
    }

    /// <summary>
    /// The same program with no access server listening where the data file points and no fiscalwire
    /// running, so the FiscalWire printer starts the stand-in for each receipt (non-resident mode).
    /// </summary>
    public sealed class GateDownProgram : RunningProgram, IDisposable
    {
        public GateDownProgram() : base(DriversProgram.Data(FreePort()), new Dictionary<string, string>())
        {
            // The folder the driver writes its commands in; the resident stand-in makes it.
            Directory.CreateDirectory(DriversProgram.FiscalWireFolder);
        }

        void IDisposable.Dispose()
        {
            Dispose();
            if (Directory.Exists(DriversProgram.FiscalWireFolder))
                Directory.Delete(DriversProgram.FiscalWireFolder, true);
        }
    }

    /// <summary>
    /// The program with the GantnerLockerManager on the given XML protocol, its controller on lockPort, where
    /// the test plays it.
    /// </summary>
    public sealed class GatLockProgram(string protocol, int lockPort)
        : RunningProgram(TestDataFile("Jobs/Drivers/posweb.gat.json", ("LockPort", lockPort), ("Protocol", protocol)), new Dictionary<string, string>());

    /// <summary>
    /// The Posnet printer as the program's code talks to it, played on a pseudo-terminal linked under the
    /// port name the program opens: it answers the DLE and ENQ status bytes as ready, the fiscal state (23#s)
    /// with its receipt number and serial number, and its clock (#c); a payment ($y) counts a receipt.
    /// </summary>
    public sealed class PosnetPrinter : IDisposable
    {
        private readonly PseudoTerminal _terminal = new();
        private readonly string _link;
        private readonly List<string> _frames = new();
        private int _receiptNumber = 41;

        public PosnetPrinter(string link)
        {
            _link = link;
            File.Delete(link);
            File.CreateSymbolicLink(link, _terminal.SlavePath);
            new Thread(Play) { IsBackground = true }.Start();
        }

        /// <summary>The bodies of the frames the printer got.</summary>
        public string[] Frames { get { lock (_frames) { return _frames.ToArray(); } } }

        private void Play()
        {
            StringBuilder frame = null;
            byte[] received;
            while ((received = _terminal.Read()).Length > 0)
            {
                foreach (var b in received)
                {
                    if (frame != null)
                    {
                        frame.Append((char)b);
                        if (frame.Length >= 3 && frame[^2] == '\x1b' && frame[^1] == '\\')
                        {
                            Answer(frame.ToString(1, frame.Length - 3));
                            frame = null;
                        }
                    }
                    else if (b == 0x1b)
                    {
                        frame = new StringBuilder();
                    }
                    else if (b is 0x05 or 0x10)
                    {
                        _terminal.Write(new byte[] { 0x04 });
                    }
                }
            }
        }

        private void Answer(string body)
        {
            lock (_frames) { _frames.Add(body); }
            if (body.StartsWith("23#s"))
                _terminal.Write(ThermalCommandHelper.CreateCommand($"2#X0;1;/0/0/0/0/0/0/0/{_receiptNumber}/0/0/0/0/0/0/0/0/PT12345678"));
            else if (body.StartsWith("#c"))
                _terminal.Write(ThermalCommandHelper.CreateCommand("1#C24;5;1;10;0;0", false));
            else if (body.Contains("$y"))
                _receiptNumber++;
        }

        public void Dispose()
        {
            File.Delete(_link);
            _terminal.Dispose();
        }
    }

    /// <summary>
    /// The program with the PosnetThermalPrinter on the fixed port 61, played by PosnetPrinter as COM61 in
    /// the program's working folder from before the start, as the printer opens its port at the start.
    /// </summary>
    public sealed class PosnetProgram : RunningProgram, IDisposable
    {
        public const int ComPort = 61;
        private static readonly string Data = TestDataFile("Jobs/Drivers/posweb.posnet.json", ("ComPort", ComPort));

        public PosnetProgram() : this(new PosnetPrinter(Path.Combine(BuildFolder("002_DeviceIntegrator"), "COM" + ComPort)))
        {
        }

        private PosnetProgram(PosnetPrinter printer) : base(Data, new Dictionary<string, string>())
        {
            Printer = printer;
        }

        public PosnetPrinter Printer { get; }

        void IDisposable.Dispose()
        {
            Dispose();
            Printer?.Dispose();
        }
    }

    /// <summary>
    /// The program with the EpsonPrinter, printing into a temp print folder; the downloaded Receipt.rdlc in
    /// the station folder is removed at the end unless it was there before.
    /// </summary>
    public sealed class EpsonProgram : RunningProgram, IDisposable
    {
        public static readonly string PrintFolder = Path.Combine(Path.GetTempPath(), "epson-prints-" + Guid.NewGuid().ToString("N"));
        private static readonly string Rdlc = Path.Combine(StationFolder, "RdlcFiles", "Receipt.rdlc");
        private readonly bool _rdlcExisted = File.Exists(Rdlc);

        public EpsonProgram() : base(TestDataFile("Jobs/Drivers/posweb.epson.json"), new Dictionary<string, string> { ["DEVICE_INTEGRATOR_PRINT_FOLDER"] = PrintFolder })
        {
        }

        void IDisposable.Dispose()
        {
            Dispose();
            if (Directory.Exists(PrintFolder))
                Directory.Delete(PrintFolder, true);
            if (!_rdlcExisted && File.Exists(Rdlc))
                File.Delete(Rdlc);
        }
    }

    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class GatLockCollection
    {
        public const string Name = "GAT locker program";
    }

    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class PosnetCollection : ICollectionFixture<PosnetProgram>
    {
        public const string Name = "Posnet printer program";
    }

    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class EpsonCollection : ICollectionFixture<EpsonProgram>
    {
        public const string Name = "Epson printer program";
    }

    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class EpsonFreshStartCollection
    {
        public const string Name = "Epson printer program started by the test";
    }

    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class GateDownCollection : ICollectionFixture<GateDownProgram>
    {
        public const string Name = "Drivers program, access server down";
    }

    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class DriversCollection : ICollectionFixture<DriversProgram>
    {
        public const string Name = "Drivers program";
    }
}
