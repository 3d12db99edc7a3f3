/*
 * Holds the current receipt printer data and offers operations to clear it and to write it.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter
{
    public interface IPrinterStore
    {
        ReceiptPrinterData Current { get; }
        void Clear();
        void Write();
    }
}
