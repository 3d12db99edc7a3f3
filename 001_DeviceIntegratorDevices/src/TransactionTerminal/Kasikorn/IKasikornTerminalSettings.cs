using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn
{
    /// <summary>
    /// Kasikorn settings are read from the device configuration under the given key prefix. They are grouped under
    /// the same device kind as the other terminals.
    /// </summary>
    [Settings("IElavonTerminalIpProvider.Kasikorn.", ConfigurationSource.ConfigurationProvider, DeviceKind.TransactionTerminal)]
    public interface IKasikornTerminalSettings
    {
        /// <summary>
        /// Entered by hand; the default is 0 until the merchant ID is set.
        /// </summary>
        [DeviceKey("0", ConfigValueType.Integer, IsManualSetting = true, DisplayName = "Merchant's ID")]
        int MerchantId { get; }
    }
}
