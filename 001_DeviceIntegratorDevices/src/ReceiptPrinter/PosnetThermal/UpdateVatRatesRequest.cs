/*
 * Immutable pair of the date used in the VAT rate command and the port number passed to the
 * printer connection provider.
 */
using System;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal
{
    public class UpdateVatRatesRequest
    {
        public UpdateVatRatesRequest(DateTime date, int printerPort)
        {
            Date = date;
            PrinterPort = printerPort;
        }

        public DateTime Date { get; }
        public int PrinterPort { get; }
    }
}
