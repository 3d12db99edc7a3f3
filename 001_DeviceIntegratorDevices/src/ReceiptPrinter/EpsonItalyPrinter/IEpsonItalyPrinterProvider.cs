/*
 * Epson Italy printer operations for receipts and for day-closing, cash state and cash in/out
 * reports, each returning a result DTO.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter
{
    /// <summary>
    /// Epson Italy printer-specific actions
    /// </summary>
    public interface IEpsonItalyPrinterProvider
    {
        ReceiptResultDto PrintReceipt(PrintReceiptDto printReceiptDto, string deviceIdentity);
        ReportResultDto CloseDay(ReportDto report);
        ReportResultDto PrintCashState(ReportDto report);
        ReportResultDto PrintCashIo(ReportDto report, bool isDeposit);
        /// <summary>
        /// Unlike the other members, it takes no input and returns only a bool.
        /// </summary>
        bool ConfigurePrinterSalesHeader();
    }
}
