using DeviceIntegrator.Infrastructure.SerialPort;

namespace DeviceIntegrator.Devices.ReceiptPrinter;

/// <summary>
/// Creates connection with printer.
/// </summary>
public interface IPrinterConnectionProvider : IDisposable
{
    /// <summary>
    /// Opens the serial port by number or by name; the provider is disposable, so disposing it
    /// releases what it holds.
    /// </summary>
    ISerialPort Connect(int port);

    ISerialPort Connect(string portName);
}
