using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301
{
    /// <summary>
    /// Settings for a Moneris UX terminal, read from the device configuration.
    /// </summary>
    [Settings("Terminal.Moneris.UX.", ConfigurationSource.ConfigurationProvider, DeviceKind.TransactionTerminal)]
    public interface IMonerisUxSettings
    {
        /// <summary>
        /// Entered by hand; it defaults to empty.
        /// </summary>
        [DeviceKey("", ConfigValueType.Text, DisplayName = "Merchant ID", IsManualSetting = true)]
        string MerchantId { get; }
    }
}
