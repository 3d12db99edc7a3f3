/*
 * Selects the document scanner under DocumentScanner.; this is not set by hand.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using static DeviceIntegrator.Infrastructure.Configuration.DeviceConfig;

namespace DeviceIntegrator.Devices.DocumentScanner;

[Settings("DocumentScanner.", kind: DeviceKind.DocumentScanner)]
public interface IDocumentScannerSettings
{
    /// <summary>
    /// Linked by RenameDeviceKey to IDocumentScanner, the interface name; the default is empty
    /// text.
    /// </summary>
    [RenameDeviceKey("IDocumentScanner")]
    [DeviceKey(defaultValue: "", ConfigValueType.Text, IsManualSetting = false)]
    string SelectedDocumentScanner { get; }
}
