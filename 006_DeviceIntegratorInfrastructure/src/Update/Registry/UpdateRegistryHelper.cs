/*
 * Keeps a persistent count of failed update attempts blamed on an inactive endpoint, stored as an
 * integer value under a registry subkey. The public methods wrap a private counter helper that
 * opens the subkey through the injected provider for each call and disposes it afterwards. Callers
 * increase the count after a failure, read it back to decide on later behaviour, and reset it to
 * zero once an update succeeds. Every public method catches and logs exceptions, so callers never
 * see a throw; the read method reports failure as false with a count of 0.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Wrappers;
using NLog;
using System;
using System.Linq;

namespace DeviceIntegrator.Infrastructure.Update.Registry;

[Dependency]
public sealed class UpdateRegistryHelper : IUpdateRegistryHelper
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// The registry value name is the constant's own identifier, so renaming the constant moves the
    /// counter to a new value and the old count is no longer read.
    /// </summary>
    private const string FailedAttemptsDueToInactiveEndpoint = nameof(FailedAttemptsDueToInactiveEndpoint);

    /// <summary>
    /// Created once in the constructor and bound to the single value name, so all three operations
    /// act on the same registry value.
    /// </summary>
    private readonly RegistryCounterManager _registryCounterManager;

    public UpdateRegistryHelper(IRegistrySubKeyProvider registry)
    {
        _registryCounterManager = new RegistryCounterManager(registry, FailedAttemptsDueToInactiveEndpoint);
    }

    public void MarkFailedUpdateDueToInactiveEndpoint()
    {
        try
        {
            Logger.Debug("Increasing the failed update counter...");

            if (!(_registryCounterManager.TryIncreaseCounterValue(out int newCounterValue)))
            {
                Logger.Error("Failed to increase counter value");
            }
            
            Logger.Info("The counter value of failed update(s) was increased (set to {0})", newCounterValue);
        }
        catch (Exception e)
        {
            Logger.Error(e, "Exception occurred on increasing the failed update counter.");
        }
    }

    public void ResetFailedUpdateDueToInactiveEndpoint()
    {
        try
        {
            if (!_registryCounterManager.TryResetCounterValue())
            {
                Logger.Error("Failed to reset the failed update counter value");
            }
        }
        catch (Exception e)
        {
            Logger.Error(e, "Exception occurred on reseting the failed update counter.");
        }
    }
    
    /// <summary>
    /// Returns false with 0 both when the subkey cannot be opened and when an exception is thrown,
    /// so a 0 result only means "no failures recorded" when the method returns true.
    /// </summary>
    public bool TryGetNumberOfFailedAttemptsDueToInactiveEndpoint(out int numberOfFailedAttemptsDueToInactiveEndpoint)
    {
        try
        {
            Logger.Debug("Fetching the failed update counter...");

            if (!_registryCounterManager.TryGetCounterValue(out int counterValue))
            {
                Logger.Error("Failed to get the failed update counter value");
                numberOfFailedAttemptsDueToInactiveEndpoint = 0;
                return false;
            }

            Logger.Info("Fetched the failed update counter value ({0})", counterValue);
            numberOfFailedAttemptsDueToInactiveEndpoint = counterValue;
            return true;
        }
        catch (Exception e)
        {
            Logger.Error(e, "Exception occurred on reading the failed update counter.");
            numberOfFailedAttemptsDueToInactiveEndpoint = 0;
            return false;
        }
    }

    /// <summary>
    /// Does the raw registry work: each operation opens the subkey, acts on the one named integer
    /// value and disposes the key before returning.
    /// </summary>
    class RegistryCounterManager
    {
        private readonly string _name;
        private readonly IRegistrySubKeyProvider _registry;

        public RegistryCounterManager(IRegistrySubKeyProvider registry, string name)
        {
            _registry = registry;
            _name = name;
        }

        public bool TryGetCounterValue(out int counterValue)
        {
            bool canGetRegistryKey = TryGetRegistryKey(out IRegistryKeyProxy registryKey);

            if (!canGetRegistryKey)
            {
                counterValue = 0;
                return false;
            }

            using (registryKey)
            {
                // A missing value reads as 0, so a counter that was never written counts as no
                // failures and the method still returns true.
                counterValue = registryKey.GetValueOrDefault<int>(_name, default);
                return true;
            }
        }

        public bool TryIncreaseCounterValue(out int newCounterValue)
        {
            bool canGetRegistryKey = TryGetRegistryKey(out IRegistryKeyProxy registryKey);

            if (!canGetRegistryKey)
            {
                newCounterValue = 0; 
                return false;
            }

            using (registryKey)
            {
                // Read-modify-write: a stored 2 becomes 3, and a missing value becomes 1. The read
                // and the write are two separate registry operations.
                int counterValue = registryKey.GetValueOrDefault<int>(_name, default);

                newCounterValue = counterValue + 1;

                registryKey.SetValue(_name, newCounterValue); 
            }

            return true;
        }

        public bool TryResetCounterValue()
        {
            bool canGetRegistryKey = TryGetRegistryKey(out IRegistryKeyProxy registryKey);

            if (!canGetRegistryKey)
            {
                return false;
            }

            using (registryKey)
            {
                // Writes only when the value exists and is non-zero, so resetting an already-zero
                // or absent counter leaves the registry untouched. The method still returns true
                // in those cases.
                if (registryKey.TryGetValue(_name, out int counterValue) && counterValue != default(int))
                {
                    Logger.Debug($"Reseting the counter value...");
                    registryKey.SetValue(_name, default(int)); 
                    Logger.Info("The counter was resetted (set to zero)");
                }
            }

            return true;
        }

        /// <summary>
        /// Asks the provider for the subkey request named DiRegistrySubKey; on an invalid outcome,
        /// logs every error message joined by " | " and returns a null key. On success the caller
        /// owns the key and must dispose it.
        /// </summary>
        private bool TryGetRegistryKey(out IRegistryKeyProxy registryKey)
        {
            GetRegistrySubKeyRequest request = GetRegistrySubKeyRequest.DiRegistrySubKey;

            var outcome = _registry.Provide(request);

            if (!outcome.IsValid)
            {
                var errors = outcome.Errors.ToArray();
                Logger.Error("Failed to get the registery key ({0}). Errors: {1}", request.Name, string.Join(" | ", errors.Select(x => x.Message)));
                registryKey = null;
                return false;
            }

            registryKey = outcome.Outcome;
            return true;
        }
    }
}
