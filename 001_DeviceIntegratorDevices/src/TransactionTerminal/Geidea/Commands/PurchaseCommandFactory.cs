/*
 * Formats a purchase command from the transaction amount and the print flag.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Commands;

[Dependency]
public sealed class PurchaseCommandFactory : IPurchaseCommandFactory
{
    public string Create(TransactionDto transactionDto, bool printOnTerminal)
    {
        // The amount is scaled by 100 and truncated toward zero: 10.50 gives "1050;1;1!" when
        // printing, and 12.345 gives 1234.
        var amount = (int) (transactionDto.Amount * 100);

        return $"{amount};{(printOnTerminal ? 1 : 0)};1!";
    }
}
