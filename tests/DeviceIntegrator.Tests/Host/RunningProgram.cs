using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace DeviceIntegrator.Tests.Host
{
    /// <summary>
    /// The program started the way a user starts it (dotnet DeviceIntegrator.dll noservice), with the
    /// PosWeb stand-in as its back office, both on free loopback ports. The station file in the
    /// machine-wide folder points the program at them; whatever station file and cfg.data were there
    /// before are put back at the end.
    /// </summary>
    public class RunningProgram : IDisposable
    {
        private static readonly string[] StationFiles = { "app.cfg.json", "cfg.data" };
        public static readonly string StationFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Quaratro", "VelvoLix");
        // bin/<Configuration>/net10.0 of the tests; the program and the stand-ins are built alike.
        private static readonly DirectoryInfo BinFolder = new(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
        private readonly string _backupSuffix = ".bak-" + Guid.NewGuid().ToString("N");
        private readonly StringBuilder _output = new();
        private readonly string _posWebData;
        private readonly Process _posWeb;
        private readonly Process _program;
        private readonly List<Process> _standIns = new();
        // What the station folder held before the start; the rest (database, logs, RDLC files, …) the program made.
        private readonly string[] _stationEntries;
        // The station folder, or Quaratro above it, when the start made it.
        private readonly string _createdFolder;

        public RunningProgram() : this(null, new Dictionary<string, string>())
        {
        }

        /// <summary>
        /// posWebData: the PosWeb stand-in's data file (null: its sample); environment: variables for the
        /// program; standIns: other stand-ins under stubs/ (project name, arguments), started first.
        /// </summary>
        protected RunningProgram(string posWebData, IDictionary<string, string> environment, params (string Project, string Arguments)[] standIns)
        {
            _posWebData = posWebData;
            PosWebUrl = "http://127.0.0.1:" + FreePort();
            var port = FreePort();
            ProgramUrl = "http://127.0.0.1:" + port;

            _stationEntries = Directory.Exists(StationFolder) ? Directory.GetFileSystemEntries(StationFolder) : Array.Empty<string>();
            _createdFolder = new[] { Path.GetDirectoryName(StationFolder), StationFolder }.FirstOrDefault(f => !Directory.Exists(f));
            Directory.CreateDirectory(StationFolder);
            foreach (var file in StationFiles)
            {
                var path = Path.Combine(StationFolder, file);
                if (File.Exists(path))
                {
                    File.Move(path, path + _backupSuffix);
                }
            }
            File.WriteAllText(Path.Combine(StationFolder, "app.cfg.json"),
                $"{{\"EndpointId\":\"{Guid.NewGuid()}\",\"ClubNumber\":\"1\",\"Company\":\"tests\",\"Host\":\"{PosWebUrl}\",\"Port\":\"{port}\"}}");

            // xunit does not dispose a fixture whose constructor fails, so a failed start cleans up here.
            try
            {
                foreach (var (project, arguments) in standIns)
                {
                    // "Project/program": the stand-in's own program, where its process name matters.
                    var program = project.Split('/');
                    _standIns.Add(Start(Path.Combine(BuildFolder(Path.Combine("stubs", program[0])), program.Length > 1 ? program[1] : project + ".dll"), arguments));
                }
                _posWeb = Start(Path.Combine(BuildFolder(Path.Combine("stubs", "PosWeb")), "PosWeb.dll"), $"--urls {PosWebUrl} --data {posWebData ?? PosWebSample}");
                // The program reads its configuration from PosWeb at start, so PosWeb listens first.
                var posWebDeadline = DateTime.UtcNow.AddSeconds(30);
                while (!PortListens(new Uri(PosWebUrl).Port))
                {
                    Assert.False(_posWeb.HasExited || DateTime.UtcNow > posWebDeadline, "PosWeb did not start:\n" + Output);
                    Thread.Sleep(200);
                }
                _program = Start(Path.Combine(BuildFolder("002_DeviceIntegrator"), "DeviceIntegrator.dll"), "noservice", environment);

                // Main writes this line once the start is over and it waits for Enter.
                var deadline = DateTime.UtcNow.AddSeconds(90);
                while (!Output.Contains("Press Enter to stop program"))
                {
                    Assert.False(_program.HasExited || DateTime.UtcNow > deadline, "The program did not start:\n" + Output);
                    Thread.Sleep(200);
                }
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public string PosWebUrl { get; }

        public string ProgramUrl { get; }

        /// <summary>
        /// What the program has written to its console so far (its log included).
        /// </summary>
        public string Output
        {
            get { lock (_output) { return _output.ToString(); } }
        }

        /// <summary>The PosWeb stand-in's sample data file.</summary>
        public static string PosWebSample => Path.Combine(RepositoryFolder().FullName, "stubs", "PosWeb", "posweb.data.json");

        protected static string TestDataFile(string name) => Path.Combine(AppContext.BaseDirectory, name);

        /// <summary>A temporary copy of the test data file with each {Name} in it replaced by its value.</summary>
        protected static string TestDataFile(string name, params (string Name, object Value)[] values)
        {
            var text = File.ReadAllText(TestDataFile(name));
            foreach (var (key, value) in values)
            {
                text = text.Replace("{" + key + "}", value.ToString());
            }
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "-" + Path.GetFileName(name));
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary>Where the project in that folder of the repository is built, alike the tests.</summary>
        protected static string BuildFolder(string projectFolder) =>
            Path.Combine(RepositoryFolder().FullName, projectFolder, "bin", BinFolder.Parent.Name, BinFolder.Name);

        private static DirectoryInfo RepositoryFolder()
        {
            var root = BinFolder;
            while (!File.Exists(Path.Combine(root.FullName, "DeviceIntegrator.sln")))
            {
                root = root.Parent;
            }
            return root;
        }

        /// <summary>The stand-in started n-th (as given to the constructor), to drive it through its stdin.</summary>
        protected Process StandIn(int index) => _standIns[index];

        private Process Start(string dll, string arguments, IDictionary<string, string> environment = null)
        {
            var process = new Process
            {
                StartInfo = new ProcessStartInfo(dll.EndsWith(".dll") ? "dotnet" : dll, dll.EndsWith(".dll") ? $"\"{dll}\" {arguments}" : arguments)
                {
                    WorkingDirectory = Path.GetDirectoryName(dll),
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                },
            };
            foreach (var variable in environment ?? new Dictionary<string, string>())
            {
                process.StartInfo.Environment[variable.Key] = variable.Value;
            }
            process.OutputDataReceived += (_, e) => { lock (_output) { _output.AppendLine(e.Data); } };
            process.Start();
            process.BeginOutputReadLine();
            return process;
        }

        private static bool PortListens(int port)
        {
            try
            {
                using var client = new TcpClient();
                client.Connect(IPAddress.Loopback, port);
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        protected static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // Enter stops the program; the stand-in has no other way out.
            if (_program != null && !_program.HasExited)
            {
                _program.StandardInput.WriteLine();
                if (!_program.WaitForExit(30000))
                {
                    _program.Kill(true);
                }
            }
            foreach (var process in _standIns.Append(_posWeb).Where(p => p != null))
            {
                process.Kill(true);
                process.WaitForExit(10000);
            }

            foreach (var file in StationFiles)
            {
                var path = Path.Combine(StationFolder, file);
                File.Delete(path);
                if (File.Exists(path + _backupSuffix))
                {
                    File.Move(path + _backupSuffix, path);
                }
            }
            foreach (var entry in Directory.GetFileSystemEntries(StationFolder).Except(_stationEntries))
            {
                if (Directory.Exists(entry))
                {
                    Directory.Delete(entry, true);
                }
                else
                {
                    File.Delete(entry);
                }
            }
            if (_createdFolder != null && !Directory.EnumerateFileSystemEntries(StationFolder).Any())
            {
                Directory.Delete(_createdFolder, true);
            }
            // A data file under the temp folder is a TestDataFile copy.
            if (_posWebData?.StartsWith(Path.GetTempPath()) == true)
            {
                File.Delete(_posWebData);
            }
        }
    }

    // The station folder is machine-wide, so nothing else runs while the program has its station file there.
    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class RunningProgramCollection : ICollectionFixture<RunningProgram>
    {
        public const string Name = "Running program";
    }
}
