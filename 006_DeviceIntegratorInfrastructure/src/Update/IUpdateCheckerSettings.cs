/*
 * Declares the update checker's polling interval, read from the configuration provider under the
 * DeviceIntegrator.UpdateChecker. prefix.
 */
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Infrastructure.Update
{
    /// <summary>
    /// CheckInterval is in milliseconds; UpdateDelayCalculator never goes below 10 minutes.
    /// </summary>
    [Settings("DeviceIntegrator.UpdateChecker.", ConfigurationSource.ConfigurationProvider)]
    [CanBeDefaultedIfNoExternalSettings]
    public interface IUpdateCheckerSettings
    {
        /// <summary>
        /// The default 600000 ms is 10 minutes.
        /// </summary>
        [DeviceKey("600000", DeviceConfig.ConfigValueType.Integer, IsManualSetting = false)]
        int CheckInterval { get; }
    }
}
