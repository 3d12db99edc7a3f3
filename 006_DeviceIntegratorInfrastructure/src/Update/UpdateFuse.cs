/*
 * Reports whether automatic updating is allowed, based on an environment variable, and builds a
 * matching message. The variable is read fresh on each property access, so changes made to the
 * process environment take effect without a restart.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using System;

namespace DeviceIntegrator.Infrastructure.Update
{   
    [Dependency(LifetimeScope = LifetimeScope.Singleton)]
    public class UpdateFuse : IUpdateFuse
    {
        const string ENV_VARIABLE_NAME = "DEVICE_INTEGRATOR__DISABLE_UPDATE";

        /// <summary>
        /// Only the value "true", in any letter case, disables updates; an unset variable or any
        /// other value leaves them allowed.
        /// </summary>
        public bool IsUpdateAllowed => !string.Equals(Environment.GetEnvironmentVariable(ENV_VARIABLE_NAME), "true", StringComparison.OrdinalIgnoreCase);

        public string Info => IsUpdateAllowed
            ? $"Automatic update is enabled. You can disable it by setting {ENV_VARIABLE_NAME} to 'true' in your system environment variables."
            : $"Automatic update is disabled. You can enable it by setting {ENV_VARIABLE_NAME} to 'false' in your system environment variables.";
    }
}
