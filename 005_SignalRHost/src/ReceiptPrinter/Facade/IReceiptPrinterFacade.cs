/*
 * Async facade for receipt printer work: receipt lookups keyed by a payment key, fiscal reports,
 * receipts and refunds, port open and close, the cash drawer and a fiscalization check. Every
 * member returns a Task, so callers await each result. The synchronous handler interfaces in this
 * namespace set use the same DTO types. For example, IPrintReceiptHandler maps PrintReceiptDto to
 * ReceiptResultDto, and PrintReceipt here wraps that as a Task.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure;
using SignalRHost.Base;

namespace SignalRHost.ReceiptPrinter.Facade;

public interface IReceiptPrinterFacade : IDisposable
{
    Task<ReceiptInfoDto> GetReceiptInfo(string paymentKey);
    Task<ICollection<KeyValueStruct>> GetReceiptAdditionalData(string paymentKey);
    Task<ReportResultDto> PrintFiscalState(ReportDto report);
    Task<RepairReceiptResponseDto> TryRepairReceipt(RepairReceiptRequestDto dto);
    Task<ReportResultDto> PrintConfirmation(ReportDto reportDto);
    Task<ReceiptResultDto> PrintReceipt(PrintReceiptDto receiptDto);
    Task<string> GetIdentity();
    Task<bool> ClosePrinterPort();
    Task<bool> OpenPrinterPort();
    Task<ReportResultDto> PrintCashWithdraw(ReportDto report);
    Task<ReportResultDto> PrintCashDeposit(ReportDto report);
    Task<ReportResultDto> CloseFiscalShift(ReportDto report);
    Task<bool> OpenCashDrawer();
    Task<CloseFiscalDayResultDto> CloseFiscalDay(ReportDto report);
    Task<ReceiptResultDto> PrintRefund(PrintReceiptDto receiptDto);
    Task<bool> CheckIsFiscalized();
}
