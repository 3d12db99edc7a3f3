/*
 * Bundles what a receipt printing strategy needs: the print request, the receipt data, the printer
 * identity and the configured number of copies.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Strategies;

public class UsePrintReceiptStrategyDto
{
    public PrintReceiptDto PrintReceiptDto { get; set; }
    public ReceiptInfo ReceiptInfo { get; set; }
    public string DeviceIdentity { get; set; }
    public short ConfiguredNumberOfCopies { get; set; }
}
