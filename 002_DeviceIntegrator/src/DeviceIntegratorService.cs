/*
 * Serves as the process entry point and Windows service wrapper: Main builds a StructureMap
 * container, hands it to the generic host as the service provider factory, and builds a host whose
 * web part listens on the station's configured port. With a "noservice" argument or an interactive
 * session it starts a console bootstrapper and waits for Enter; otherwise it hands itself to the
 * Service Control Manager, whose OnStart launches a service bootstrapper on a background task.
 * Both paths share the static container and host, and stopping disposes whichever bootstrapper was
 * created. Custom command 222 asks the update executor to download and apply an available update.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Text.Encodings.Web;
using System.Threading;
using System.Threading.Tasks;
using CommonServiceLocator;
using Quaratro.Common;
using Quaratro.Common.Cache;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.ApplicationManager;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection;
using DeviceIntegrator.Infrastructure.Update;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SignalRHost;
using StructureMap;
using IContainer = StructureMap.IContainer;

namespace DeviceIntegrator
{
    internal class DeviceIntegratorService : ServiceBase
    {
        #region Static fields and methods
        /// <summary>
        /// Built once in Main before any service instance exists, and handed to whichever
        /// bootstrapper starts.
        /// </summary>
        private static Microsoft.Extensions.Hosting.IHost _host;
        /// <summary>
        /// Assigned at the top of Main before CreateHostBuilder runs, because the host-builder
        /// lambdas configure this static field directly.
        /// </summary>
        private static Container Container;
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Passed in milliseconds to RequestAdditionalTime: 60 seconds becomes 60000.
        /// </summary>
        private static int _serviceStartupTimeoutSeconds = 60;
        /// <summary>
        /// Scanned for registrations while the web host is configured.
        /// </summary>
        private static readonly Assembly[] Assemblies =
        {
            typeof(Bootstrapper).Assembly,                // DeviceIntegrator.dll
            typeof(NotificationHub).Assembly,              // SignalRHost.dll
            typeof(ClientSessionHelper).Assembly,              // DeviceIntegrator.Infrastructure.dll
            typeof(Devices.AssemblyMarker).Assembly       // DeviceIntegrator.Devices.dll
        };

        /// <summary>
        /// OnCustomCommand compares against the literal 222, the same value as
        /// UpdateApplicationCommandId.
        /// </summary>
        internal static class ServiceApplicationConst
        {
            public const Int32 UpdateApplicationCommandId = 222;
            public const Int32 UpdateConfigurationCommandId = 223;
        }

        private static async Task Main(string[] args)
        {
            Container = StructureMapContainerFactory.CreateContainer();
            var services = new StructureMapContainerFactory(Container);
            // Makes code-page encodings such as Windows-1252 available; .NET ships only a few
            // encodings without this provider.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // Sets the working directory before the host is built, so that the host's content root
            // and relative paths such as appsettings.json resolve beside the executable.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            // After Build, the container holds the configuration, assembly-scanned and hub
            // registrations made in CreateHostBuilder.
            _host = CreateHostBuilder(services).Build();

            // Scopes everything Main logs, including console startup, to the Application log file
            // until Main exits.
            using var d = LoggingManager.SetLogFileScope(LogFile.Application);

            try
            {
                Logger.Info($"Starting with args:");

                foreach (var arg in args)
                {
                    Logger.Info("- {0}", arg);
                }

                SetApplicationCulture();

                using var service = new DeviceIntegratorService();

                // Environment.UserInteractive is true when started from a desktop session, so a
                // command prompt or debugger run takes the console path even without "noservice".
                if (args.Contains("noservice") || Environment.UserInteractive)
                {
                    try
                    {
                        service.StartAsConsole(args);

                        Console.WriteLine("Press Enter to stop program");
                        Console.ReadLine();
                    }
                    finally
                    {
                        // Runs whether startup succeeded or threw, disposing the bootstrapper if
                        // one was created.
                        await service.OnStopAsync();
                    }
                }
                else
                {
                    // Blocks until the service stops; the Service Control Manager calls OnStart
                    // and OnStop meanwhile.
                    ServiceBase.Run(service);
                }
            }
            catch (Exception ex)
            {
                Logger.Fatal(ex, "Error on init DeviceIntegrator");

                throw;
            }
        }

        private static IHostBuilder CreateHostBuilder(IServiceProviderFactory<Container> serviceProviderFactory)
        {
            return Host.CreateDefaultBuilder()
                .UseServiceProviderFactory(serviceProviderFactory)
                .ConfigureServices((hostContext, services) =>
                {
                    // Kestrel takes TimeProvider as an optional argument, which StructureMap cannot
                    // leave out, so the system clock is registered for it.
                    services.AddSingleton(TimeProvider.System);
                    // Builds a separate provider from the Microsoft registrations and exposes it
                    // through StructureMap as IServiceProvider.
                    var serviceProvider = services.BuildServiceProvider();
                    Container.Configure(c => c.For<IServiceProvider>().Use(serviceProvider).Singleton());
                })
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    // Structure map registrations for non SignalR comps must be made first
                    Container.Configure(c => c.For<IApplicationExitCancellationTokenManager>().Use<ApplicationExitCancellationTokenManager>().Singleton());
                    Container.Configure(c => c.For<IApplicationCache>().Use<ApplicationCache>().Singleton());

                    // Load configuration in least painful way
                    var builder = new ConfigurationBuilder()
                        .AddJsonFile("appsettings.json", optional: true, reloadOnChange: true);

                    // Read from the working directory set in Main; a missing file yields an empty
                    // configuration because the file is optional.
                    var config = builder.Build();

                    Container.Configure(c =>
                        c.For<IConfiguration>().Use(config).Singleton()
                    );

                    // Scans the listed assemblies for registrations; the station context provider
                    // below comes from this container, so it is resolved only after these steps.
                    Container.RegisterDiDependenciesInAssemblies(Assemblies); 

                    Container.RegisterHubActivators();

                    // Lets code resolve services through ServiceLocator.Current, as
                    // OnCustomCommand does for the update executor.
                    ServiceLocator.SetLocatorProvider(() => new StructureMapServiceLocatorAdapter(Container));

                    var _stationContextProvider = Container.GetInstance<IStationContextProvider>();
                    var url = "http://*:" + _stationContextProvider.Get().Port;

                    webBuilder.UseStartup<Startup>();
                    webBuilder.UseKestrel().UseUrls(url);
                });
        }
        #endregion Static fields and methods

        private System.ComponentModel.IContainer components;
        private Bootstrapper _bootstrapper;
        /// <summary>
        /// Private, so instances come only from Main.
        /// </summary>
        private DeviceIntegratorService()
        {
            InitializeComponent();

            this.ServiceName = "DeviceIntegratorService";
            this.CanStop = true;
            this.CanPauseAndContinue = true;
            this.AutoLog = true;
        }
        #region Service methods

        /// <summary>
        /// The console path subscribes to assembly loads, while the service path subscribes to
        /// unhandled exceptions instead.
        /// </summary>
        private void StartAsConsole(string[] args)
        {
            try
            {
                AppDomain.CurrentDomain.AssemblyLoad += CurrentDomain_AssemblyLoad;
                _bootstrapper = new ConsoleBootstrapper(Container);
                _bootstrapper.Initialize(args, _host);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while starting as a console");
                throw;
            }
        }

        private void StartAsService(string[] args)
        {
            try
            {
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                // Runs on a task started from OnStart, so an exception rethrown here ends that
                // task rather than OnStart.
                _bootstrapper = new ServiceBootstrapper(Container);
                _bootstrapper.Initialize(args, _host);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while starting as a service");
                throw;
            }
        }

        private ValueTask OnStopAsync()
        {
            // Completes at once when no bootstrapper was created, for example when OnStart never
            // ran.
            return _bootstrapper?.DisposeAsync() ?? ValueTask.CompletedTask;
        }

        private static void SetApplicationCulture()
        {
            // Invariant culture for current and future threads keeps number and date formatting
            // the same on every machine.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            Logger.Info("The application culture has been set to invariant");
        }

        protected override void OnStart(string[] args)
        {
            using var _ = LoggingManager.SetLogFileScope(LogFile.Application);

            Logger.Info("Service is starting");

            var timeout = TimeSpan.FromSeconds(_serviceStartupTimeoutSeconds);
            Logger.Info("Service will startup with {0} seconds timeout", timeout.TotalSeconds);

            // Asks the Service Control Manager for the extra time before the start-up work is
            // launched.
            RequestAdditionalTime((int)timeout.TotalMilliseconds); // because the service can start up much slower than expected

            // The task is not awaited, so OnStart returns before the bootstrapper finishes
            // initializing.
            Task.Factory.StartNew(() => StartAsService(args)); // giving immediate response to Service Control Manager

            base.OnStart(args);
        }

        protected override void OnPause()
        {
            using var _ = LoggingManager.SetLogFileScope(LogFile.Application);

            Logger.Info("Service paused");

            base.OnPause();
        }

        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            using var _ = LoggingManager.SetLogFileScope(LogFile.Application);

            Logger.Info("Computer power status has changed: " + powerStatus.ToString());

            return base.OnPowerEvent(powerStatus);
        }

        protected override void OnShutdown()
        {
            using var _ = LoggingManager.SetLogFileScope(LogFile.Application);

            Logger.Info("The service is shutting down");

            base.OnShutdown();
        }

        protected override void OnStop()
        {
            using (LoggingManager.SetLogFileScope(LogFile.Application))
            {
                Logger.Info("Service is stopping");
                // Blocks the Service Control Manager's stop call until the bootstrapper's
                // asynchronous disposal completes.
                AsyncHelper.RunSync(() => OnStopAsync().AsTask());
                base.OnStop();
            }
        }
        protected override void OnCustomCommand(int command)
        {
            base.OnCustomCommand(command);

            // The update branch always returns, so only other command IDs reach the debug log
            // below.
            if (command == 222) // update application
            {
                using var _ = LoggingManager.SetLogFileScope(LogFile.Updater, "UpdateApplicationCommand");
                try
                {
                    var updateExecutor = ServiceLocator.Current.GetInstance<IUpdateExecutor>();
                    // Nothing happens when no update is available; failures are logged and do not
                    // propagate to the Service Control Manager.
                    if (updateExecutor.TryGetAvailableUpdate(out var update))
                    {
                        updateExecutor.DownloadAndUpdate(update);
                    }

                    return;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Failed to update application by request.");
                    return;
                }
            }


            using var d = LoggingManager.SetLogFileScope(LogFile.Application);
            Logger.Debug("Received custom command {0}", command);
        }

        protected override void Dispose(bool disposing)
        {
            // components is only disposed on the explicit dispose path, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        // This static method hooks up our application with external environment.
        private static void CurrentDomain_UnhandledException(Object sender, UnhandledExceptionEventArgs e)
        {
            NLog.ILogger logger = NLog.LogManager.GetCurrentClassLogger();

            if (logger == null) return;

            var ex = (Exception)e.ExceptionObject;

            // The inner exception is logged in addition to, not instead of, the outer one.
            if (ex.InnerException != null)
            {
                // Logging InnerException because we want to know the REASON not the CONSEQUENCE of an exception.
                logger.Fatal(ex.InnerException, "Unhandled exception ocurred");
            }

            // IsTerminating tells whether the runtime ends the process after this handler, which
            // selects the message.
            if (e.IsTerminating)
            {
                logger.Fatal(ex, "Application crash, shutdown.");
            }
            else
            {
                logger.Fatal(ex, "Unhandled exception occurred.");
            }
        }

        private static void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            // Only checks for a loaded assembly; any exception raised while reading the event
            // arguments is logged rather than thrown from the event handler.
            try
            {
                if (args?.LoadedAssembly == null)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unhandled exception occurred while loading assembly {0}", args?.LoadedAssembly?.FullName);
            }
        }
        #endregion Service methods
    }
}
