/*
 * Extends the receipt printer provider with settable printer, copy, prefix and file name values
 * that its implementations use.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter
{
    public interface IEpsonPrinterProvider : IReceiptPrinterProvider
    {
        string ReceiptPrinterName { get; set; }
        short NumberOfCopies { get; set; }
        string ReceiptPrefix { get; set; }
        string ReceiptFileName { get; set; }
    }
}
