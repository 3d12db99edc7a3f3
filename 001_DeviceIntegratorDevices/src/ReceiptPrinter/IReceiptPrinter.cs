/*
 * Declares the operations of a single receipt printer: receipts, reports, cash movements, the cash
 * drawer, fiscal status, receipt repair and identity. It also carries the IDevice and IDisposable
 * contracts.
 */
using DeviceIntegrator.Infrastructure.Devices;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

namespace DeviceIntegrator.Devices.ReceiptPrinter;

/// <summary>
/// Creates operations device must support.
/// </summary>
public interface IReceiptPrinter : IDevice, IDisposable
{
    /// <summary>
    /// Prints bonn
    /// </summary>
    ReceiptResultDto PrintReceipt(PrintReceiptDto printReceipt);

    ReportResultDto PrintDayReport(ReportDto report);

    ReportResultDto PrintShiftReport(ReportDto report);

    ReportResultDto PrintUserConfirmation(ReportDto report);

    ReportResultDto PrintCashState(ReportDto report);

    ReportResultDto PrintCashWithdraw(ReportDto report);

    ReportResultDto PrintCashDeposit(ReportDto report);

    /// <summary>
    /// The drawer and fiscal status queries return plain booleans instead of result DTOs.
    /// </summary>
    bool OpenCashDrawer();
    bool GetIsFiscalized();

    /// <summary>
    /// Takes a repair request DTO and returns a repair response DTO.
    /// </summary>
    RepairReceiptResponseDto TryRepairReceipt(RepairReceiptRequestDto dto);

    string GetDeviceIdentity();

    bool CanPrintCopy { get; }

    /// <summary>
    /// Turns a receipt result into an error code string.
    /// </summary>
    string CreateErrorCodeFromReceiptResult(ReceiptResultDto result);
}
