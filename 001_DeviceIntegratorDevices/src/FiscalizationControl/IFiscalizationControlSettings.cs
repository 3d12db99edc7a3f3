/*
 * Selects the fiscalization control under FiscalizationControl.; this is not set by hand.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.FiscalizationControl;

[Settings("FiscalizationControl.", kind: DeviceKind.FiscalizationControl)]
public interface IFiscalizationControlSettings
{
    /// <summary>
    /// Linked by RenameDeviceKey to IFiscalizationControl, the interface name; the default is empty
    /// text.
    /// </summary>
    [RenameDeviceKey("IFiscalizationControl")]
    [DeviceKey(defaultValue: "", ConfigValueType.Text, IsManualSetting = false, DisplayName = "Fiscalization Control")]
    string FiscalizationControlSelected { get; }
}
