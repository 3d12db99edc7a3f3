/*
 * Prints reports and cash documents through a given serial port. It has the same six report
 * methods as IReceiptPrinter, but the caller passes in the port.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure.SerialPort;

namespace DeviceIntegrator.Devices.ReceiptPrinter;

public interface IReportProvider
{
    ReportResultDto PrintDayReport(ISerialPort serial, ReportDto report);

    ReportResultDto PrintShiftReport(ISerialPort serial, ReportDto report);

    ReportResultDto PrintUserConfirmation(ISerialPort serial, ReportDto report);
    
    ReportResultDto PrintCashState(ISerialPort serial, ReportDto report);

    ReportResultDto PrintCashWithdraw(ISerialPort serial, ReportDto report);

    ReportResultDto PrintCashDeposit(ISerialPort serial, ReportDto report);
}
