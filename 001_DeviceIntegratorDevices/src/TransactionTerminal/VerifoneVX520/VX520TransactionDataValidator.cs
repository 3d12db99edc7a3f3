/*
 * Checks VX520 transaction input before anything is sent: the currency must be exactly three
 * characters, and the amount must be above 0 and at most 99999.99. Otherwise it throws the
 * matching exception.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.VerifoneVX520
{
    [Dependency]
    public class VX520TransactionDataValidator : IVX520TransactionDataValidator
    {
        public void Validate(decimal amount, string currency)
        {
            // The currency is checked first, so input where both values are wrong reports the
            // currency.
            if (currency.Length != 3) throw new VX520InvalidTransactionCurrencyException(currency);
            if (amount <= 0M || amount > 99999.99M) throw new VX520InvalidTransactionAmountException(amount);
        }
    }
}
