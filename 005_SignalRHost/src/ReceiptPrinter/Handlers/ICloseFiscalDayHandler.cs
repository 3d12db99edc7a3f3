/*
 * Handler contract that closes the fiscal day for a ReportDto and returns its result DTO.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

namespace SignalRHost.ReceiptPrinter.Handlers;

public interface ICloseFiscalDayHandler
{
    CloseFiscalDayResultDto Handle(ReportDto input);
}
