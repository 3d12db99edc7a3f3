/*
 * Says whether a tax value is an absolute amount or a percentage.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto;

public enum TaxValueType
{
    Amount = 0,
    Percentage = 1
}
