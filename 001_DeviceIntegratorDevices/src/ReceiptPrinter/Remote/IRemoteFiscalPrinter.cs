using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Remote;

/// <summary>
/// The fiscal printer of another station. It is created as the selected IReceiptPrinter, but the
/// handlers test IsRemote() and send every operation over IRemotePrinterCommandExecutor instead, so
/// none of the printer operations is ever run here.
/// </summary>
public interface IRemoteFiscalPrinter : IReceiptPrinter
{
    ReceiptResultDto IReceiptPrinter.PrintReceipt(PrintReceiptDto printReceipt) => throw NotRunLocally();
    ReportResultDto IReceiptPrinter.PrintDayReport(ReportDto report) => throw NotRunLocally();
    ReportResultDto IReceiptPrinter.PrintShiftReport(ReportDto report) => throw NotRunLocally();
    ReportResultDto IReceiptPrinter.PrintUserConfirmation(ReportDto report) => throw NotRunLocally();
    ReportResultDto IReceiptPrinter.PrintCashState(ReportDto report) => throw NotRunLocally();
    ReportResultDto IReceiptPrinter.PrintCashWithdraw(ReportDto report) => throw NotRunLocally();
    ReportResultDto IReceiptPrinter.PrintCashDeposit(ReportDto report) => throw NotRunLocally();
    bool IReceiptPrinter.OpenCashDrawer() => throw NotRunLocally();
    bool IReceiptPrinter.GetIsFiscalized() => throw NotRunLocally();
    RepairReceiptResponseDto IReceiptPrinter.TryRepairReceipt(RepairReceiptRequestDto dto) => throw NotRunLocally();
    string IReceiptPrinter.GetDeviceIdentity() => throw NotRunLocally();
    bool IReceiptPrinter.CanPrintCopy => throw NotRunLocally();
    string IReceiptPrinter.CreateErrorCodeFromReceiptResult(ReceiptResultDto result) => throw NotRunLocally();

    private static NotSupportedException NotRunLocally() =>
        new("The remote fiscal printer runs its operations on the remote station.");
}
