/*
 * Drives startup and shutdown for a host whose subclass supplies dependency registration, an
 * instance status check and an update decision. The constructor loads native report libraries and
 * pins the working directory to the executable's folder. Initialize then runs pre-start actions,
 * copies architecture-specific third-party DLLs, and calls the subclass hooks in a fixed order.
 * Only when the instance is not Dead and no update was taken does the protected Initialize start
 * the web endpoint, devices, database and background services from the shared StructureMap
 * container. DisposeAsync stops those services again, resolving each from the container.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Quaratro.Common;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.ApplicationManager;
using DeviceIntegrator.Infrastructure.DependencyInjection;
using DeviceIntegrator.Infrastructure.Devices;
using DeviceIntegrator.Infrastructure.LocalDB;
using DeviceIntegrator.Infrastructure.Logs;
using DeviceIntegrator.Infrastructure.Network;
using DeviceIntegrator.Infrastructure.Update;
using DeviceIntegrator.Infrastructure.Update.AdditionalUpdateActions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using NLog;
using VelvoLix.ReportBuilderLibsLoader.SqlServerTypes;
using SignalRHost;
using StructureMap;

namespace DeviceIntegrator
{
    public abstract class Bootstrapper: IAsyncDisposable
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IContainer _container;

        /// <summary>
        /// Defaults to true and is overwritten by a subclass's TryToUpdate; the console subclass
        /// reads it in DisposeAsync to decide whether to skip shutdown.
        /// </summary>
        protected bool _startWithUpdate = true;

        /// <summary>
        /// Assigned only in the protected Initialize, so it stays null when startup ends early,
        /// which is why DisposeAsync null-checks it.
        /// </summary>
        private IWebEndpoint _webApp;

        /// <summary>
        /// Scanned by WaitForDeviceRegistration during the normal start.
        /// </summary>
        private static readonly Assembly[] Assemblies =
        {
            typeof(Bootstrapper).Assembly,                // DeviceIntegrator.dll
            typeof(NotificationHub).Assembly,              // SignalRHost.dll
            typeof(ClientSessionHelper).Assembly,              // DeviceIntegrator.Infrastructure.dll
            typeof(Devices.AssemblyMarker).Assembly       // DeviceIntegrator.Devices.dll
        };

        /// <summary>
        /// Each entry names a subfolder under the working directory whose per-architecture DLLs are
        /// copied beside the executable at startup.
        /// </summary>
        private static readonly IEnumerable<string> LibDirectoriesToCopy = new List<string> { "Wacom" };

        /// <summary>
        /// Captured after SetCurrentDirectory, so it is the executable's folder and the base for
        /// library copying.
        /// </summary>
        private readonly string _currentDirectory;

        protected Bootstrapper(IContainer container)
        {
            _container = container;

            try
            {
                // A failure here is only logged, so construction continues without these
                // libraries.
                Utilities.LoadNativeAssemblies(AppDomain.CurrentDomain.BaseDirectory); // Load ReportViewer SqlServerTypes/dlls
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to load ReportViewer native assemblies");
            }

            try
            {
                // Relative paths used later, including the library copy, resolve against this
                // folder; a failure here is rethrown and the bootstrapper is not constructed.
                Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

                _currentDirectory = Directory.GetCurrentDirectory();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred in Bootstrapper ctor");
                throw;
            }
        }

        public void Initialize(string[] args, IHost host)
        {
            try
            {
                Quaratro.Common.ServicePointManagerHelper.EnsureDefaultSecurityProtocolIsSet();

                try
                {
                    // This step and the library copy share one catch, so a failure in either is
                    // logged and startup still proceeds; an exception while copying one directory
                    // also skips any later directories in the list.
                    AdditionalActionExecutor.Update(_container.GetInstance<IConfiguration>(), typeof(Bootstrapper).Assembly);

                    Logger.Info("Application ID: {0}", "00000000-0000-0000-0000-000000000000");

                    foreach (var dir in LibDirectoriesToCopy)
                    {
                        Copy3RdPartyLibraries(dir);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, ex.Message);
                }

                // Subclass registrations are made here, before the status check, update attempt
                // and normal start resolve anything from the container.
                OnRegisterDependencies();

                // Before application starts check if some other instance is running
                // or if some consistency check is needed
                using (LoggingManager.SetLogFileScope(LogFile.StatusChecking, "StatusChecking"))
                {
                    Logger.Info("Checking instance's status...");
                    // A dead instance does not start; no endpoint or device is started and
                    // Initialize returns normally.
                    if (CheckInstanceStatus(args) == InstanceStatus.Dead)
                    {
                        return;
                    }
                }

                // try to update
                if (TryToUpdate(args))
                {
                    // A true result means an update was started, so the normal start is skipped.
                    return;
                }

                // otherwise do normal start
                Logger.Info("Initializing application...");
                Initialize(host);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred during application initialize");
                throw;
            }
        }

        /// <summary>
        /// Start order matters: the web app starts first, then device registration is awaited for
        /// the listed assemblies and hub contexts are registered, and only then are devices, the
        /// database and background services brought up.
        /// </summary>
        protected virtual void Initialize(IHost host)
        {
            _webApp = _container.GetInstance<IWebEndpoint>();

            _webApp.StartWebApp(host);

            _container.WaitForDeviceRegistration(Assemblies);

            _container.RegisterHubContexts();

            // device initializer must be created after container was populated with all local services
            _container.GetInstance<IDeviceInitializer>()
                      .InitializeConfiguredDevices();

            _container.GetInstance<IDbManager>()
                      .Initialize();

            // The tasks returned by StartAsync here and below are not awaited, so Initialize
            // returns while these services keep starting in the background.
            _container.GetInstance<IEnvironmentInformationReporter>()
                      .StartAsync();

            _container.GetInstance<LogsMaintenanceService>()
                      .StartAsync();

            _container.GetInstance<IInternetConnectionMonitor>()
                      .StartMonitoring();
        }

        /// <summary>
        /// Application exit is signalled before any service is torn down, so background work sees
        /// cancellation first; the device initializer is stopped before it is disposed, and the
        /// logs maintenance service is the only step awaited.
        /// </summary>
        public virtual async ValueTask DisposeAsync()
        {
            Logger.Info("Disposing application...");

            ShutdownBackgroundTasks();

            _webApp?.Dispose();

            var deviceInitializer = _container.GetInstance<IDeviceInitializer>();
            deviceInitializer.HandleStop();
            deviceInitializer.Dispose();

            _container.GetInstance<IInternetConnectionMonitor>()
                      .StopMonitoring();

            _container.GetInstance<IEnvironmentInformationReporter>()
                      .Dispose();

            await _container.GetInstance<LogsMaintenanceService>()
                            .DisposeAsync();
        }

        private void ShutdownBackgroundTasks()
        {
            var cancellationTokenManager = _container.GetInstance<IApplicationExitCancellationTokenManager>();
            cancellationTokenManager.NotifyApplicationExit();
        }

        private void Copy3RdPartyLibraries(string libDir)
        {
            var fullPath = Path.Combine(_currentDirectory, libDir);
            // Any architecture other than X86, for example Arm64, selects the x64 folder; for
            // Wacom in a 64-bit process the source is the working directory's Wacom\x64 subfolder.
            var arch = RuntimeInformation.ProcessArchitecture == Architecture.X86 ? "x86" : "x64";
            fullPath = Path.Combine(fullPath, arch);

            // Doubled braces in the interpolated string leave literal {libDir} and {fullPath}
            // placeholders, which NLog fills from the arguments.
            Logger.Debug($"### Copying {{libDir}} libraries from {{fullPath}}: START ###", libDir, fullPath);
            // Called with the defaults, so files already in the working directory are kept, not
            // overwritten.
            CopyFiles(fullPath, _currentDirectory, extensions: new[] { ".dll" });
            Logger.Debug($"### Copying {{libDir}} libraries : END ###", libDir);
        }

        /// <summary>
        /// Handles only the top level of sourceDir; a missing sourceDir makes Directory.GetFiles
        /// throw before any file is handled.
        /// </summary>
        private static void CopyFiles(string sourceDir, string destDir, bool move = false, bool force = false,
            params string[] extensions)
        {
            var files = Directory.GetFiles(sourceDir);

            foreach (var file in files)
            {
                var fileName = Path.GetFileName(file);
                // Only the extension is read from this FileInfo, so building it from the bare file
                // name is enough.
                var info = new FileInfo(fileName);

                // A null or empty filter lets every file through; matching uses the default string
                // comparer, so ".DLL" does not match ".dll".
                if (extensions != null && extensions.Length != 0 && !extensions.Contains(info.Extension))
                {
                    continue;
                }

                var destination = Path.Combine(destDir, fileName);

                // Without force, an existing destination is left alone and the file is neither
                // copied nor moved.
                if (File.Exists(destination) && !force)
                {
                    Logger.Debug("### File {0} already exists in destination directory", fileName);
                    continue;
                }

                if (move)
                {
                    Logger.Debug("### Moving file {0}", fileName);
                    File.Move(file, destination);
                    continue;
                }

                Logger.Debug("### Copying file {0}", fileName);
                // Reaching here with an existing destination implies force is true, so File.Copy
                // overwrites it.
                File.Copy(file, destination, force);
            }
        }

        //===========================Virtual methods===========================
        protected abstract void OnRegisterDependencies();
        /// <summary>
        /// Called only when the status check did not return Dead; returning true ends Initialize
        /// without starting services.
        /// </summary>
        protected abstract bool TryToUpdate(string[] args);
        /// <summary>
        /// Called after OnRegisterDependencies inside the StatusChecking log scope; the caller
        /// treats only Dead specially.
        /// </summary>
        protected abstract InstanceStatus CheckInstanceStatus(string[] args);
    }
}
