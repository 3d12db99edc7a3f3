/*
 * Switches DeviceIntegratorService between automatic start and disabled by writing the Start value
 * under the service's registry key. Disable and Enable share one path: open the key through
 * TryGetDiServiceRegistryKey, then write the value. Both catch and log every exception, so callers
 * such as ServiceCloseHandler and ReviveHandler never receive one.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Wrappers;
using NLog;
using System;
using System.Linq;

namespace DeviceIntegrator.Infrastructure.ApplicationManager
{
    [Dependency]
    public sealed class ServiceStateManager : IServiceStateManager
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IRegistrySubKeyProvider _registry;

        /// <summary>
        /// Path of the service's key in the registry's SYSTEM hive, where Windows keeps each
        /// service's Start setting.
        /// </summary>
        public const string DeviceIntegratorServiceSubKey = "SYSTEM\\CurrentControlSet\\Services\\DeviceIntegratorService";
        public const string StartServiceAttributeKey = "Start";
        /// <summary>
        /// These are Windows service Start values: 2 means automatic start and 4 means disabled. No
        /// other start mode is written here.
        /// </summary>
        public const int EnableServiceAttributeValue = 2;
        public const int DisableServiceAttributeValue = 4;

        public ServiceStateManager(IRegistrySubKeyProvider registry)
        {
            _registry = registry;
        }

        public void Disable()
        {
            try
            {
                Logger.Info("{0} will be marked as disabled...", "DeviceIntegratorService");
                // When the key cannot be opened, TryGetDiServiceRegistryKey has already logged the
                // errors, and nothing is written.
                if (!TryGetDiServiceRegistryKey(out var registryKey))
                {
                    return;
                }
            
                registryKey.SetValue(StartServiceAttributeKey, DisableServiceAttributeValue);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to set {0} as disabled.", "DeviceIntegratorService");
            }
        }

        public void Enable()
        {
            try
            {
                Logger.Info("{0} will be enabled with automatic start...", "DeviceIntegratorService");
                if (!TryGetDiServiceRegistryKey(out var registryKey))
                {
                    return;
                }
            
                registryKey.SetValue(StartServiceAttributeKey, EnableServiceAttributeValue);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to set {0} as enabled.", "DeviceIntegratorService");
            }
        }

        private bool TryGetDiServiceRegistryKey(out IRegistryKeyProxy? registryKey)
        {
            var request = new GetRegistrySubKeyRequest(DeviceIntegratorServiceSubKey, false);
            var entriesResult = _registry.Provide(request);

            if (!entriesResult.IsValid)
            {
                // All error messages are joined into one log line, so two errors A and B are
                // logged as "A | B".
                var errors = entriesResult.Errors.ToArray();

                Logger.Error("Failed to get the registery key ({0}). Errors: {1}",
                    request.Name, string.Join(" | ",errors.Select(x => x.Message)));

                registryKey = null;
                return false;
            }

            // Callers use only the bool and use the key after a true return without checking it
            // for null.
            registryKey = entriesResult.Outcome;
            return true;
        }
    }
}
