/*
 * Card tokenization switch, read under the "Terminal.Elavon." prefix rather than a
 * tokenization-specific one.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;

[Settings("Terminal.Elavon.", ConfigurationSource.ConfigurationProvider, DeviceKind.TransactionTerminal)]
public interface ITerminalTokenizationSettings
{
    /// <summary>
    /// This is a Boolean, manual setting with an empty first DeviceKey argument.
    /// </summary>
    [DeviceKey("", DeviceConfig.ConfigValueType.Boolean, IsManualSetting = true,
        DisplayName = "Tokenize Credit Card")]
    bool TokenizeCreditCard { get; }
}
