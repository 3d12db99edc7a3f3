/*
 * Handler contract that prints a confirmation from a ReportDto and returns a ReportResultDto.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

namespace SignalRHost.ReceiptPrinter.Handlers;

public interface IPrintConfirmationHandler
{
    ReportResultDto Handle(ReportDto input);
}
