/*
 * Brings an instance reported Dead back into service. It first clears the failure count that
 * InstanceStatusProvider compares against its limit, then sets the service to start again through
 * IServiceStateManager. Success is a Result holding true, and any exception becomes a Result
 * carrying the exception's message.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Update.Registry;
using NLog;
using System;

namespace DeviceIntegrator.Infrastructure.ApplicationManager
{
    [Dependency]
    public sealed class ReviveHandler : IReviveHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IUpdateRegistryHelper _registry;
        private readonly IServiceStateManager _serviceManager;

        public ReviveHandler(IUpdateRegistryHelper registry, IServiceStateManager serviceManager)
        {
            _registry = registry;
            _serviceManager = serviceManager;
        }

        public Result<bool> Handle()
        {
            Logger.Info("Trying to revive dead instance...");

            try
            {
                // The reset runs before Enable, so if it throws, Enable is skipped. With
                // ServiceStateManager as the state manager, Enable logs its own failures instead
                // of throwing, so those failures still yield true here.
                _registry.ResetFailedUpdateDueToInactiveEndpoint();
                _serviceManager.Enable();

                Logger.Info("DI is back from the dead. Try to run the service.");
                return new Result<bool>(true);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to revive dead instance.");
                return new Result<bool>(new[] { new ErrorMessage(ex.Message) });
            }
        }
    }
}
