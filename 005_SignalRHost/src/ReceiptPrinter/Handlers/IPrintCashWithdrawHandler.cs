/*
 * Handler contract that prints a cash withdrawal from a ReportDto and returns a ReportResultDto.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

namespace SignalRHost.ReceiptPrinter.Handlers;

public interface IPrintCashWithdrawHandler
{
    ReportResultDto Handle(ReportDto input);
}
