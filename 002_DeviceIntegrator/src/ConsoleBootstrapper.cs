/*
 * Specializes the bootstrapper for console runs: it registers a console application host and a
 * magnetic card utility manager, lets an Active or unreadable instance status start normally, and
 * reports anything else as Dead, optionally attempting a revive first. An "update" argument makes
 * it try an immediate update instead of a normal start, and the shared update flag set there
 * decides whether disposal runs at all.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DeviceIntegrator.Infrastructure.ApplicationManager;
using DeviceIntegrator.Infrastructure.Update;
using NLog;
using StructureMap;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure;

namespace DeviceIntegrator
{
    public class ConsoleBootstrapper: Bootstrapper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Holds the same container passed to the base, whose own field is private.
        /// </summary>
        private readonly IContainer _container;

        public ConsoleBootstrapper(IContainer container) : base(container)
        {
            _container = container;
        }
        
        protected override bool TryToUpdate(string[] args)
        {
            using (LoggingManager.SetLogFileScope(LogFile.Updater))
            {
                try
                {
                    // Only the "update" argument triggers an update; with it but no available
                    // update, control falls through and the normal start follows.
                    if (args.Any(x => x == "update"))
                    {
                        Logger.Info("Trying to emergency update...");

                        var executor = _container.GetInstance<IUpdateExecutor>();
                        if (executor.TryGetAvailableUpdate(out var update))
                        {
                            _startWithUpdate = true;

                            Logger.Info("New version is available update will be start soon");

                            // Returning true afterwards makes the base skip the normal start, and
                            // the flag left true makes DisposeAsync skip service shutdown.
                            executor.DownloadAndUpdate(update);

                            return true;
                        }
                    }

                    _startWithUpdate = false;
                    return false;
                }
                catch (Exception ex)
                {
                    // Returning false lets the normal start proceed after a failed update attempt.
                    Logger.Error(ex, "Some error occurred during update");

                    return false;
                }
            }
        }

        /// <summary>
        /// An invalid or Active status lets this instance start. Any other status is reported as
        /// Dead, even after a successful revive, so this process never starts itself and the
        /// service must be run manually.
        /// </summary>
        protected override InstanceStatus CheckInstanceStatus(string[] args)
        {
            var statusResult = _container.GetInstance<IInstanceStatusProvider>()
                                         .Provide();

            if (!statusResult.IsValid || statusResult.Outcome == InstanceStatus.Active)
            {
                // wont block new instance
                return InstanceStatus.Active;
            }

            // Without the "revive" argument a non-Active status is reported Dead with no revive
            // attempt.
            if (args.Any(x => x == "revive"))
            {
                using (LoggingManager.SetActionScope("Reviving"))
                {
                    var reviveResult = _container.GetInstance<IReviveHandler>()
                                                 .Handle();
                    if (reviveResult.IsValid && reviveResult.Outcome)
                    {
                        Logger.Info($"DI IS BACK FROM THE DEAD. RUN THE SERVICE MANUALLY.");
                    }
                    else
                    {
                        var msg = $"FAILED TO REVIVE DI FROM THE DEAD >>> {reviveResult}";
                        Logger.Error(msg);
                    }
                }
            }            

            return InstanceStatus.Dead;
        }

        protected override void OnRegisterDependencies()
        {
            _container.Configure(c =>
            {
                c.For<IApplicationHost>()
                 .Use<DiApplicationHost>(() => new DiApplicationHost(ApplicationHostType.Console))
                 .Singleton();
            });
            // The magnetic card manager starts the utility without the UAC bypass in console mode.
            _container.Configure(x => { x.For<IMagneticCardUtilityProcessManager>()
                                          .Use<MagneticCardUtilityProcessManager>(
                                              new MagneticCardUtilityProcessManager(bypassUac: false))
                                          .Singleton(); });
        }

        /// <summary>
        /// Skips base disposal while the flag is true, which covers a started update and a Dead
        /// status, where TryToUpdate never runs and the default true remains.
        /// </summary>
        public override async ValueTask DisposeAsync()
        {
            if (_startWithUpdate)
            {
                return;
            }
            
            await base.DisposeAsync();
        }
    }
}
