/*
 * Decides whether this instance is Active or Dead. It compares a failure count kept by
 * IUpdateRegistryHelper against the AllowedInvalidUpdateAttempts app setting, read under the
 * "InstanceStatusProvider." prefix. Provide reads the count again on every call, and both of its
 * paths return a status value rather than errors. ReviveHandler resets the same count, so a Dead
 * status turns back to Active on the next call.
 */
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.PosCommunication;
using DeviceIntegrator.Infrastructure.Update.Registry;
using NLog;
using System;

namespace DeviceIntegrator.Infrastructure.ApplicationManager
{
    [Settings("InstanceStatusProvider.", ConfigurationSource.AppSettings)]
    public interface IInstanceStatusProviderAppSettings
    {
        int AllowedInvalidUpdateAttempts { get; }
    }

    [Dependency]
    public sealed class InstanceStatusProvider : IInstanceStatusProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IUpdateRegistryHelper _registry;
        private readonly IInstanceStatusProviderAppSettings _settings;

        public InstanceStatusProvider(IUpdateRegistryHelper registry, IInstanceStatusProviderAppSettings settings)
        {
            _registry = registry;
            _settings = settings;
        }

        public Result<InstanceStatus> Provide()
        {
            // The setting is capped at 500: a configured 1000 yields 500, while 20 stays 20. With
            // 20, a count of 20 still reports Active and 21 reports Dead, because the test is
            // strictly greater than the limit.
            var allowedAttempts = Math.Min(500, _settings.AllowedInvalidUpdateAttempts);

            // If the count cannot be read, the && short-circuits past the comparison, and the
            // instance is reported Active.
            if (_registry.TryGetNumberOfFailedAttemptsDueToInactiveEndpoint(out var attempts) && attempts > allowedAttempts)
            {
                Logger.ForErrorEvent().Message("The current DI status is 'Dead', because the max failed update attempts was reached ({0} from allowed {1}).", attempts, allowedAttempts).SetLogFileScope(LogFile.Application).Log();
                return new Result<InstanceStatus>(InstanceStatus.Dead);
            }
            
            Logger.Info("The current DI status is 'Active'.");
            return new Result<InstanceStatus>(InstanceStatus.Active);
        }
    }
}
