/*
 * Describes a transaction outcome: the collected amount, its status, a payment number, a success
 * check, optional card info through IOptional, and the terminal receipt.
 */
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public interface ITransactionResult
    {
        decimal CollectedAmount { get; }
        TransactionStatusOut TransactionStatusOut { get; }
        string GetPaymentNumber();
        bool VerifyIsSuccess();
        IOptional<CreditCardInfo> CreditCardInfo { get; }
        TerminalReceipt TerminalReceipt { get; }
    }
}
