/*
 * Handler contract that prints a cash deposit from a ReportDto and returns a ReportResultDto.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

namespace SignalRHost.ReceiptPrinter.Handlers;

public interface IPrintCashDepositHandler
{
    ReportResultDto Handle(ReportDto input);
}
