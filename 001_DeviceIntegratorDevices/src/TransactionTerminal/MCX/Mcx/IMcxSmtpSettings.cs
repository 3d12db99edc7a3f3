/*
 * SMTP connection settings read from the configuration provider under the SMTP key prefix. Host,
 * User and Password are Text keys, Port is an Integer and Ssl a Boolean. Every key has an empty
 * default and IsManualSetting false, so none of them is marked as entered by hand.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Mcx
{
    [Settings("AutomationCenter.Notifications.Email.Smtp.", ConfigurationSource.ConfigurationProvider, DeviceKind.TransactionTerminal)]
    public interface IMcxSmtpSettings
    {
        [DeviceKey("", ConfigValueType.Text, IsManualSetting = false, DisplayName = "SMTP host")]
        string Host { get; }
        [DeviceKey("", ConfigValueType.Integer, IsManualSetting = false, DisplayName = "SMTP port")]
        int Port { get; }
        [DeviceKey("", ConfigValueType.Text, IsManualSetting = false, DisplayName = "SMTP user")]
        string User { get; }
        [DeviceKey("", ConfigValueType.Text, IsManualSetting = false, DisplayName = "SMTP password")]
        string Password { get; }
        [DeviceKey("", ConfigValueType.Boolean, IsManualSetting = false, DisplayName = "SMTP use SSL")]
        bool Ssl { get; }
    }
}
