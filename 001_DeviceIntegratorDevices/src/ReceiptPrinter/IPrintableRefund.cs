/*
 * Lets a printer print a refund receipt from a receipt DTO.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;

namespace DeviceIntegrator.Devices.ReceiptPrinter;

public interface IPrintableRefund
{
    ReceiptResultDto PrintRefund(PrintReceiptDto printRefundReceipt);
}
