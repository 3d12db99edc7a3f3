using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Remote;

/// <summary>
/// Keys carry the "ReceiptPrinter.Remote." prefix, giving for example
/// "ReceiptPrinter.Remote.Port".
/// </summary>
[Settings("ReceiptPrinter.Remote.", default, DeviceKind.ReceiptPrinter)]
public interface IRemoteFiscalPrinterSettings
{
    /// <summary>
    /// The default is empty, so no host is set until an address is configured.
    /// Must be a non-empty, parseable, non-loopback address, checked when the hub URL is first
    /// built.
    /// </summary>
    [DeviceKey(defaultValue: "", DeviceConfig.ConfigValueType.IP, DisplayName = "IP")]
    public string Ip { get; }
    /// <summary>
    /// Stored as text and read as an integer; 5556 applies when nothing is configured.
    /// </summary>
    [DeviceKey(defaultValue: "5556", DeviceConfig.ConfigValueType.Integer, DisplayName = "Port")]
    public int Port { get; }
}
