/*
 * Applies the VAT rate changes described by an UpdateVatRatesRequest.
 */
using DeviceIntegrator.Infrastructure.SerialPort;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal
{
    public interface IPosnetVatRatesUpdater
    {
        void UpdateVatRates(UpdateVatRatesRequest request);
    }
}
