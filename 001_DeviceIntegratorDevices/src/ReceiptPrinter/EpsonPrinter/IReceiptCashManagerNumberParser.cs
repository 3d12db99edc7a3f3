/*
 * Turns a receipt's information into its number as a string.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter
{
    public interface IReceiptCashManagerNumberParser
    {
        string Parse(ReceiptInfo receipt);
    }
}
