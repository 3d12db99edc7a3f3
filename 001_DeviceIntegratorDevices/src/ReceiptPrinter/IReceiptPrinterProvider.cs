/*
 * Addresses the configured printers by port. Each call takes a port number, and most of them also
 * take an openPort flag that defaults to true.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

namespace DeviceIntegrator.Devices.ReceiptPrinter;

/// <summary>
/// Creates printers that are defined in configuration.
/// </summary>
public interface IReceiptPrinterProvider
{
    /// <summary>
    /// isFiscalReceipt defaults to true, like openPort.
    /// </summary>
    ReceiptResultDto PrintReceipt(int port, PrintReceiptDto printReceiptDto, bool openPort = true, bool isFiscalReceipt = true);
    ReportResultDto PrintDayReport(int port, ReportDto report, bool openPort = true);
    ReportResultDto PrintShiftReport(int port, ReportDto report, bool openPort = true);
    ReportResultDto PrintUserConfirmation(int port, ReportDto report, bool openPort = true);
    ReportResultDto PrintCashState(int port, ReportDto report, bool openPort = true);
    ReportResultDto PrintCashDeposit(int port, ReportDto report, bool openPort = true);
    ReportResultDto PrintCashWithdraw(int port, ReportDto report, bool openPort = true);
    /// <summary>
    /// Here the port comes after the DTO, unlike in the other methods.
    /// </summary>
    RepairReceiptResponseDto TryRepairReceipt(RepairReceiptRequestDto dto, int port, bool openPort = true);
    bool OpenCashDrawer(int port, bool openPort = true);
    /// <summary>
    /// The identity and fiscal status calls take no openPort flag.
    /// </summary>
    string GetDeviceIdentity(int port);
    bool GetIsFiscalized(int port);
}
