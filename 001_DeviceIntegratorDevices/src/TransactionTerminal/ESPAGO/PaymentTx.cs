/*
 * Holds a currency string and a decimal amount, both set by the constructor and settable
 * afterwards.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.ESPAGO;

public class PaymentTx
{
    public PaymentTx(string currency, decimal amount)
    {
        Currency = currency;
        Amount = amount;
    }

    public string Currency { get; set; }
    public decimal Amount { get; set; }
}
