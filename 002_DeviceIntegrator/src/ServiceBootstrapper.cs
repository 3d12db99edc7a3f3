/*
 * Specializes the shared Bootstrapper for the service host by overriding its hooks, resolving each
 * service from the StructureMap container given to the constructor. The hooks can apply an update
 * before the service runs, shut down a dead instance through a close handler, add service-specific
 * registrations, and after initialization start the update checker and apply Windows service
 * settings in the background. The _startWithUpdate flag links the update hook to DisposeAsync,
 * which skips the normal shutdown while the flag stays set.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.ApplicationManager;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.Update;
using Microsoft.Extensions.Hosting;
using NLog;
using StructureMap;
using StructureMap.Pipeline;
using static System.Linq.Expressions.Expression;

namespace DeviceIntegrator
{
    public class ServiceBootstrapper : Bootstrapper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IContainer _container;

        public ServiceBootstrapper(IContainer container) : base(container)
        {
            _container = container;
        }

        /// <summary>
        /// Returns true only when an update is found and downloaded and the updater then reports it
        /// can no longer check for updates; that path leaves _startWithUpdate as it is. A blocked
        /// update also returns false with the flag unchanged, while no update, an update after
        /// which checks remain possible, and any exception all clear the flag.
        /// </summary>
        protected override bool TryToUpdate(string[] args)
        {
            using (LoggingManager.SetLogFileScope(LogFile.Updater, nameof(TryToUpdate)))
            {
                var updateFuse = _container.GetInstance<IUpdateFuse>();

                if (!updateFuse.IsUpdateAllowed)
                {
                    Logger.Info(updateFuse.Info);

                    return false;
                }

                Logger.Info("Try to update to newer version");

                try
                {
                    Logger.Info("Try to update on service start");

                    var updater = _container.GetInstance<IUpdateExecutor>();

                    if (updater.TryGetAvailableUpdate(out var availableUpdate))
                    {
                        Logger.Info("New version is available, update will start soon");

                        updater.DownloadAndUpdate(availableUpdate);

                        // If the updater can still check after the download, startup continues as
                        // if no update had happened.
                        if (!updater.CanCheckForUpdate)
                        {
                            return true;
                        }
                    }

                    _startWithUpdate = false;

                    return false;
                }
                catch (Exception e)
                {
                    _startWithUpdate = false;

                    Logger.Error(e, "An error occurred during update");

                    return false;
                }
            }
        }

        /// <summary>
        /// Only a valid result of Dead is reported, after the first close handler whose CanBeUsed
        /// is true handles it; if none qualifies, nothing is called. Invalid or other results count
        /// as Active.
        /// </summary>
        protected override InstanceStatus CheckInstanceStatus(string[] args)
        {
            var availabilityResult = _container.GetInstance<IInstanceStatusProvider>().Provide();

            if (availabilityResult.IsValid && availabilityResult.Outcome == InstanceStatus.Dead)
            {
                _container.GetAllInstances<ICloseHandler>().FirstOrDefault(h => h.CanBeUsed())?.Handle();

                return availabilityResult.Outcome;
            }

            return InstanceStatus.Active;
        }

        protected override void OnRegisterDependencies()
        {
            _container.Configure(c => c
                .For<IApplicationHost>().Use(() => new DiApplicationHost(ApplicationHostType.Service))
                .Singleton());

            _container.Configure(x => x
                .For<IMagneticCardUtilityProcessManager>().Use(new MagneticCardUtilityProcessManager(bypassUac: true))
                .Singleton()
            );
        }

        /// <summary>
        /// The update checker starts only while the fuse allows updates, matching the stop in
        /// DisposeAsync.
        /// </summary>
        protected override void Initialize(IHost host)
        {
            var stationContext = _container.GetInstance<IStationContextProvider>().Get();

            Logger.Info("Application version {0}", stationContext.Version);
            Logger.Info("Application endpoint ID {0}", stationContext.EndpointId);
            Logger.Info("OS Architecture {0}", AppConstants.OsArchitecture);

            base.Initialize(host);

            if (_container.GetInstance<IUpdateFuse>().IsUpdateAllowed)
            {
                _container.GetInstance<IUpdateCheckGuardian>().StartChecking();
            }

            ConfigureService();
        }

        private void ConfigureService()
        {
            try
            {
                // The returned task is not awaited, so configuration runs in the background and
                // this catch sees only exceptions thrown while starting it.
                _container.GetInstance<ServiceConfigurator>().ConfigureServiceAsync();
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception occurred on service configuration");
            }
        }

        public override async ValueTask DisposeAsync()
        {
            // While an update start is pending, neither base disposal nor StopChecking runs.
            if (_startWithUpdate)
            {
                return;
            }

            await base.DisposeAsync();

            if (_container.GetInstance<IUpdateFuse>().IsUpdateAllowed)
            {
                _container.GetInstance<IUpdateCheckGuardian>().StopChecking();
            }
        }
    }
}
