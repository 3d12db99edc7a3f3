/*
 * Extends the print request with the page format, the stored document's id and the Acrobat Reader
 * path used by the Portuguese PDF printing flow.
 */
using DeviceIntegrator.Devices.RdlcPrinting;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Strategies
{
    public class DownloadAndPrintDocumentDto : PrintDocumentDto
    {
        public PageSetup PageSetup { get; set; }
        public long DocumentId { get; set; }
        public string AdobeAcrobatReaderPath { get; set; }
    }
}
