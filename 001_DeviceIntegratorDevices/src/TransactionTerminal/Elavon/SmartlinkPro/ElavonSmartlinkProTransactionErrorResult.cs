/*
 * Describes a failed transaction that has no terminal data: nothing is collected, the payment
 * number is empty, no card info is present and VerifyIsSuccess is always false. Only the status
 * passed in, Unknown by default, tells callers why it failed.
 */
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.SmartlinkPro;

public sealed class ElavonSmartlinkProTransactionErrorResult : ITransactionResult
{
    public ElavonSmartlinkProTransactionErrorResult(TransactionStatusOut transactionStatusOut = TransactionStatusOut.Unknown)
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
