/*
 * VX520 COM port and currency settings, read under the "Terminal.VX520." prefix.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.VerifoneVX520;

[Settings("Terminal.VX520.", ConfigurationSource.ConfigurationProvider, DeviceKind.TransactionTerminal)]
public interface IVX520Settings
{
    /// <summary>
    /// The COM port is held in a Text key, not a port-typed one.
    /// </summary>
    [DeviceKey("", DeviceConfig.ConfigValueType.Text, DisplayName = "COM Port",
        IsManualSetting = true)]
    string ComPort { get; }

    /// <summary>
    /// Currency is also Text, and both keys are manual.
    /// </summary>
    [DeviceKey("", DeviceConfig.ConfigValueType.Text, DisplayName = "Currency",
        IsManualSetting = true)]
    string Currency { get; }
}
