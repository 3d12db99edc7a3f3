/*
 * Gives the payment purpose for Russian fiscalization, with explicit codes 0 to 3.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto;

public enum RussianFiscalizationPurpose
{
    CompletePayment = 0,
    CompletePrepayment = 1,
    PartialPrepaiment = 2,
    Prepaid = 3
}
