/*
 * Handler contract that prints the fiscal state from a ReportDto and returns a ReportResultDto.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

namespace SignalRHost.ReceiptPrinter.Handlers;

public interface IPrintFiscalStateHandler
{
    ReportResultDto Handle(ReportDto input);
}
