/*
 * Carries what a receipt print needs: the transaction id, the receipt data and the configured copy
 * count.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Strategies
{
    public class PrintDocumentDto 
    {
        public string TransactionId { get; set; }
        public ReceiptInfo ReceiptInfo { get; set; }
        public short ConfiguredNumberOfCopies { get; set; }
    }
}
