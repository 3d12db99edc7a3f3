/*
 * Stripe terminal settings, read from the configuration provider under the "Terminal.Stripe."
 * prefix for transaction-terminal devices.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Stripe;

[Settings("Terminal.Stripe.", ConfigurationSource.ConfigurationProvider, DeviceKind.TransactionTerminal)]
public interface IStripeSettings
{
    /// <summary>
    /// ApiKey is the only key in this interface with IsManualSetting = false.
    /// </summary>
    [DeviceKey("", DeviceConfig.ConfigValueType.Text,
        DisplayName = "Secret key for API", IsManualSetting = false)]
    string ApiKey { get; }

    [DeviceKey("", DeviceConfig.ConfigValueType.Text,
        DisplayName = "ID of connected merchant account", IsManualSetting = true)]
    string ConnectAccountId { get; }

    /// <summary>
    /// Each key here passes an empty string as its first DeviceKey argument.
    /// </summary>
    [DeviceKey("", DeviceConfig.ConfigValueType.Text, DisplayName = "Reader ID",
        IsManualSetting = true)]
    string ReaderId { get; }

    /// <summary>
    /// Currency is typed as plain Text, like every key in this interface.
    /// </summary>
    [DeviceKey("", DeviceConfig.ConfigValueType.Text,
        DisplayName = "Defines used currency for API integration", IsManualSetting = true)]
    string Currency { get; }
}
