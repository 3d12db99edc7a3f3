/*
 * Configuration for a CmDotCom terminal, read under the "Terminal.CmDotCom." prefix from the
 * configuration provider for the TransactionTerminal device kind.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.CmDotCom;

[Settings("Terminal.CmDotCom.", ConfigurationSource.ConfigurationProvider, DeviceKind.TransactionTerminal)]
public interface ICmDotComSettings
{
    /// <summary>
    /// Each key passes an empty first argument and the Text value type, and shows its DisplayName.
    /// </summary>
    [DeviceKey("", DeviceConfig.ConfigValueType.Text,
        DisplayName = "Terminal service url", IsManualSetting = true)]
    string BaseUrl { get; }

    /// <summary>
    /// ApiKey is the only key here marked IsManualSetting = false; all the others are true.
    /// </summary>
    [DeviceKey("", DeviceConfig.ConfigValueType.Text,
        DisplayName = "Secret key for API", IsManualSetting = false)]
    string ApiKey { get; }

    [DeviceKey("", DeviceConfig.ConfigValueType.Text,
        DisplayName = "Device model", IsManualSetting = true)]
    string DeviceModel { get; }

    [DeviceKey("", DeviceConfig.ConfigValueType.Text,
        DisplayName = "Serial number of the terminal", IsManualSetting = true)]
    string SerialNumber { get; }

    /// <summary>
    /// Currency is plain text here, not CmDotComTransactionCurrencyEnum.
    /// </summary>
    [DeviceKey("", DeviceConfig.ConfigValueType.Text,
        DisplayName = "Currency", IsManualSetting = true)]
    string Currency { get; }
}
