/*
 * Declares the Espago terminal settings, read from the configuration provider under the
 * "Terminal.Espago." prefix: basic-auth credentials, a sandbox flag, the terminal id and a card
 * tokenization switch.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.TransactionTerminal.Espago
{
    [Settings("Terminal.Espago.", ConfigurationSource.ConfigurationProvider, DeviceKind.TransactionTerminal)]
    public interface IEspagoSettings
    {
        /// <summary>
        /// AppId and Password form the basic authentication pair; both carry an empty DeviceKey
        /// value and are not manual settings.
        /// </summary>
        [DeviceKey("", ConfigValueType.Text, DisplayName = "Defines basic authentication username", IsManualSetting = false)]
        string AppId { get; }

        [DeviceKey("", ConfigValueType.Text, DisplayName = "Defines basic authentication password", IsManualSetting = false)]
        string Password { get; }

        [DeviceKey("True", ConfigValueType.Text, DisplayName = "Is sandbox environment", IsManualSetting = false)]
        bool IsSandbox { get; }

        /// <summary>
        /// TerminalId and the tokenization flag are the only entries here marked IsManualSetting
        /// true.
        /// </summary>
        [DeviceKey("", ConfigValueType.Text, DisplayName = "Sets the terminal Id", IsManualSetting = true)]
        string TerminalId { get; }

        [DeviceKey("False", ConfigValueType.Boolean, DisplayName = "Credit card tokenization is enabled", IsManualSetting = true)]
        bool IsEnableTokenizationCreditCard { get; }
    }
}
