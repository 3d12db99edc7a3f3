/*
 * Two boolean service settings, read from the configuration provider under the
 * "System.DeviceIntegrator.ServiceConfiguration." prefix. Both default to "false" and are marked
 * IsManualSetting = false. The interface also carries CanBeDefaultedIfNoExternalSettings.
 */
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Infrastructure.Configuration
{
    [Settings("System.DeviceIntegrator.ServiceConfiguration.", ConfigurationSource.ConfigurationProvider)]
    [CanBeDefaultedIfNoExternalSettings]
    public interface IDeviceIntegratorServiceConfigurationSettings
    {
        [DeviceKey("false", DeviceConfig.ConfigValueType.Boolean, IsManualSetting = false)]
        bool SetServiceRecovery { get; }

        [DeviceKey("false", DeviceConfig.ConfigValueType.Boolean, IsManualSetting = false)]
        bool SetServiceStartupMode { get; }
    }
}
