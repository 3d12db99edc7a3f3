/*
 * Lists payment methods for thermal printers with fixed numeric values. Members marked
 * ThermalPaymentMethodSwap name Other as their SwapTo target.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto;

public enum ThermalPaymentMethod
{
    Cash = 0,
    Card = 1,
    Check = 2,
    Bon = 3,
    Other = 4,
    Debit = 5,
    [ThermalPaymentMethodSwap(SwapTo = Other)]
    MoneyTransfer = 6,
    [ThermalPaymentMethodSwap(SwapTo = Other)]
    Mixed = 7,
    [ThermalPaymentMethodSwap(SwapTo = Other)]
    Custom = 8,
    [ThermalPaymentMethodSwap(SwapTo = Other)]
    Online = 9,
    
    [ThermalPaymentMethodSwap(SwapTo = Other)]
    Prepaid = 10,
    
    /// <summary>
    /// CashRounding and CreditCardSurcharge carry no swap attribute.
    /// </summary>
    CashRounding = 11,
    
    CreditCardSurcharge = 12
}
