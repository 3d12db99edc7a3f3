/*
 * Gets the print time from a printer over a serial port.
 */
using DeviceIntegrator.Infrastructure.SerialPort;

namespace DeviceIntegrator.Devices.ReceiptPrinter;

public interface IPrintingTimeProvider
{
    DateTime GetPrintTime(ISerialPort serial);
}
