/*
 * Formats a refund command from the amount in hundredths, the payment number, the print flag and
 * the payment date as ddMMyyyy.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Commands;

[Dependency]
public sealed class RefundCommandFactory : IRefundCommandFactory
{
    public string Create(RefundRequest refundDto, bool printOnTerminal)
    {
        // This cast truncates, so 5.009 becomes 500 and the command starts "500;".
        var amount = (int) (refundDto.Amount * 100);

        return $"{amount};{refundDto.PaymentNumber};{(printOnTerminal ? 1 : 0)};{refundDto.PaymentDateTime:ddMMyyyy};1!";
    }
}
