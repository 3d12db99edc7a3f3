/*
 * Returns a new parameterless shift financial report command on every call. Nothing from the
 * report data is used.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.CommandFactories;

[Dependency]
public sealed class PrintShiftReportCommandFactory : IPrintShiftReportCommandFactory
{
    public EcrGenerateShiftFinancialReportCommand Create(ReportDto dto)
    {
        return new EcrGenerateShiftFinancialReportCommand();
    }
}
