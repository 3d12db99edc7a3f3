/*
 * Connection-check settings read from the configuration provider under the
 * "DeviceIntegrator.InternetConnectionCheck." prefix. Timeout defaults to "1000" and
 * MonitoringInterval to "5000", both as Integer values. Neither setting is manual.
 */
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Infrastructure.Network
{
    [Settings("DeviceIntegrator.InternetConnectionCheck.", ConfigurationSource.ConfigurationProvider)]
    [CanBeDefaultedIfNoExternalSettings]
    public interface IInternetConnectionCheckerSettings
    {
        [DeviceKey("1000", DeviceConfig.ConfigValueType.Integer, IsManualSetting = false)]
        int Timeout { get; }

        [DeviceKey("5000", DeviceConfig.ConfigValueType.Integer, IsManualSetting = false)]
        int MonitoringInterval { get; }
    }
}
