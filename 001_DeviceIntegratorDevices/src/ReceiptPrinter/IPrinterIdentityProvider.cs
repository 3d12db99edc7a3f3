using DeviceIntegrator.Infrastructure.SerialPort;

namespace DeviceIntegrator.Devices.ReceiptPrinter;

/// <summary>
/// Returns identification number which considered to be unique for every printer.
/// </summary>
public interface IPrinterIdentityProvider
{
    /// <summary>
    /// The returned value is treated as unique for each printer, so it can be used to tell printers
    /// apart.
    /// </summary>
    string GetDeviceIdentity(ISerialPort serial);
}
