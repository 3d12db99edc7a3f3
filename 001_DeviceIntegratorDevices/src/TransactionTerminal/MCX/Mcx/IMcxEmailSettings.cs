/*
 * Sender name and address, read from the configuration provider under the notifications email key
 * prefix. Both are Text keys with empty defaults and are not manual settings.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Mcx
{
    [Settings("AutomationCenter.Notifications.Email.", ConfigurationSource.ConfigurationProvider, DeviceKind.TransactionTerminal)]
    public interface IMcxEmailSettings
    {
        [DeviceKey("", ConfigValueType.Text, IsManualSetting = false, DisplayName = "Sender's name")]
        string FromName { get; }

        [DeviceKey("", ConfigValueType.Text, IsManualSetting = false, DisplayName = "Sender's email")]
        string FromEmail { get; }
    }
}
