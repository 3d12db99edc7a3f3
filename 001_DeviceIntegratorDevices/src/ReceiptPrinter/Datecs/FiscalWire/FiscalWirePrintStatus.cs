/*
 * Holds the file path and printer serial number returned by the connector after a print; both are
 * set once in the constructor.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire
{
    public class FiscalWirePrintStatus
    {
        public FilePath FilePath { get; }
        public PrinterSerialNumber PrinterSerialNumber { get; }

        public FiscalWirePrintStatus(FilePath filePath, PrinterSerialNumber printerSerialNumber)
        {
            this.FilePath = filePath;
            this.PrinterSerialNumber = printerSerialNumber;
        }

    }
}
