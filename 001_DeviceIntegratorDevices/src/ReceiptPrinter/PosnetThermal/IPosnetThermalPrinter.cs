/*
 * Combines the receipt printer and device contracts and adds a way to get a virtual counterpart of
 * the printer.
 */
using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal
{
    /// <summary>
    /// POSNET printer-specific actions
    /// </summary>
    public interface IPosnetThermalPrinter : IReceiptPrinter, IDevice
    {
        IPosnetThermalPrinter GetVirtualDevice();
    }
}
