/*
 * Handler contract that prints a refund, taking the same PrintReceiptDto input that receipts use.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

namespace SignalRHost.ReceiptPrinter.Handlers;

public interface IRefundHandler
{
    ReceiptResultDto Handle(PrintReceiptDto input);
}
