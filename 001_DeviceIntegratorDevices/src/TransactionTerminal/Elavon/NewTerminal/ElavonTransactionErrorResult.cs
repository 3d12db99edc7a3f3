/*
 * Represents a failed payment: zero collected amount, empty payment number, no card info,
 * VerifyIsSuccess always false, and a status that defaults to Unknown. TerminalReceipt is never
 * assigned, so it stays null.
 */
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewTerminal;

public sealed class ElavonTransactionErrorResult : ITransactionResult
{
    public ElavonTransactionErrorResult(TransactionStatusOut transactionStatusOut = TransactionStatusOut.Unknown)
    {
        TransactionStatusOut = transactionStatusOut;
    }

    public decimal CollectedAmount => decimal.Zero;

    public TransactionStatusOut TransactionStatusOut { get; }

    public string GetPaymentNumber() => string.Empty;

    public bool VerifyIsSuccess() => false;

    public IOptional<CreditCardInfo> CreditCardInfo => new None<CreditCardInfo>();
    public TerminalReceipt TerminalReceipt { get; }
}
