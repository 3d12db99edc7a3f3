/*
 * Handler contract that closes the fiscal shift for a ReportDto and returns a ReportResultDto.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

namespace SignalRHost.ReceiptPrinter.Handlers;

public interface ICloseFiscalShiftHandler
{
    ReportResultDto Handle(ReportDto input);
}
