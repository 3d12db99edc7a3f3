using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using DeviceIntegrator.Tests.Host;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Drivers
{
    /// <summary>
    /// The program with the EpsonTicketPrinter (printing into a temp print folder), the AccessServer and
    /// AccessServerLockerManager on the GateService stand-in, the PocketKeyReader on its stand-in (card
    /// 04A1B2C3 on it), the BenefitReader on the SerialDevice stand-in, linked as COM87 in the
    /// program's working folder, the ComboCSLRDocumentScanner reading <see cref="Document"/> and the
    /// FiscalWireDatecsRomaniaPrinter on the fiscalwire stand-in in a temp folder.
    /// </summary>
    public sealed class DriversProgram : RunningProgram, IDisposable
    {
        public const int ComPort = 87;
        private static readonly int GatePort = FreePort();
        private static readonly int PocketKeyPort = FreePort();
        public static readonly string PrintFolder = Path.Combine(Path.GetTempPath(), "drivers-prints-" + Guid.NewGuid().ToString("N"));
        public static readonly string Document = Path.Combine(Path.GetTempPath(), $"drivers-document-{Guid.NewGuid():N}.json");
        private static readonly string FiscalWireFolder = Path.Combine(Path.GetTempPath(), "drivers-fiscalwire-" + Guid.NewGuid().ToString("N"));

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

        /// <summary>A line to the PocketKey stand-in (card, remove, finger).</summary>
        public void PocketKey(string line) => StandIn(1).StandardInput.WriteLine(line);

        /// <summary>A line to the serial device stand-in (benefit, hex, text).</summary>
        public void Serial(string line) => StandIn(2).StandardInput.WriteLine(line);

        /// <summary>The data file with the stand-ins' ports filled in, the access server on gatePort.</summary>
        internal static string Data(int gatePort) =>
            TestDataFile("Jobs/Drivers/posweb.drivers.json", ("GatePort", gatePort), ("PocketKeyPort", PocketKeyPort), ("ComPort", ComPort),
                ("FiscalWireFolder", FiscalWireFolder));
    }

    /// <summary>The same program with no access server listening where the data file points.</summary>
    public sealed class GateDownProgram : RunningProgram
    {
        public GateDownProgram() : base(DriversProgram.Data(FreePort()), new Dictionary<string, string>())
        {
        }
    }

    /// <summary>
    /// The program with the GantnerLockerManager on the XML protocol, its controller at LockPort, where the
    /// test plays it.
    /// </summary>
    public sealed class GatLockProgram : RunningProgram
    {
        public static readonly int LockPort = FreePort();

        public GatLockProgram() : base(TestDataFile("Jobs/Drivers/posweb.gat.json", ("LockPort", LockPort)), new Dictionary<string, string>())
        {
        }
    }

    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class GatLockCollection : ICollectionFixture<GatLockProgram>
    {
        public const string Name = "GAT locker program";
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
