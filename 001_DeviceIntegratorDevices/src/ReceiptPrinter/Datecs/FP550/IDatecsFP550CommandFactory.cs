/*
 * Builds DatecsFP550Command sequences for each FP550 operation: receipts, day and shift reports,
 * user confirmation, cash deposit, withdrawal and state, drawer opening, identity query and
 * receipt cancellation. Each method returns an enumerable, so one operation can span several
 * commands, and IDatecsFP550CommandSender accepts that sequence.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FP550;

public interface IDatecsFP550CommandFactory
{
    IEnumerable<DatecsFP550Command> CreateOpenCashDrawerCommand();
    IEnumerable<DatecsFP550Command> CreateCashDepositCommand(ReportDto report);
    IEnumerable<DatecsFP550Command> CreateCashStateCommand();
    IEnumerable<DatecsFP550Command> CreateCashWithdrawCommand(ReportDto report);
    IEnumerable<DatecsFP550Command> CreateDayReportCommand();
    IEnumerable<DatecsFP550Command> CreateReceiptCommand(PrintReceiptDto report);
    IEnumerable<DatecsFP550Command> CreateShiftReportCommand();
    IEnumerable<DatecsFP550Command> CreateUserConfirmationCommand(ReportDto report);
    IEnumerable<DatecsFP550Command> CreateGetDeviceIdentityCommand();
    IEnumerable<DatecsFP550Command> CreateCancelReceiptCommand();
}
