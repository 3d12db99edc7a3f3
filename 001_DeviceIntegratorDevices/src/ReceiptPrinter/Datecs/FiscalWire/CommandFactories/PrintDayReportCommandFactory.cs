/*
 * Returns a Z-report command of the daily financial report type on every call. The incoming report
 * data, including its amount, is ignored.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.CommandFactories;

[Dependency]
public sealed class PrintDayReportCommandFactory : IPrintDayReportCommandFactory
{
    public EcrGenerateZReportCommand Create(ReportDto dto)
    {
        return new EcrGenerateZReportCommand(EcrGenerateZReportCommand.Type.DailyFinancialReport);
    }
}
