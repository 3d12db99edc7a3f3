/*
 * Builds the cash-in variant of the shared cash in/out sums command, putting the report's amount
 * into a Sum and reading nothing else from the report.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.CommandFactories;

[Dependency]
public sealed class CashInSumsCommandFactory : ICashInSumsCommandFactory
{
    public EcrCashInOutSumsCommand Create(ReportDto dto)
    {
        return new EcrCashInOutSumsCommand(EcrCashInOutSumsCommand.Type.CashIn, new Sum(dto.Amount));
    }
}
