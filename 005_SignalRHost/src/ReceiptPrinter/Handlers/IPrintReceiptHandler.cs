/*
 * Handler contract that prints a receipt from a PrintReceiptDto and returns a ReceiptResultDto.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

namespace SignalRHost.ReceiptPrinter.Handlers;

public interface IPrintReceiptHandler
{
    ReceiptResultDto Handle(PrintReceiptDto input);
}
