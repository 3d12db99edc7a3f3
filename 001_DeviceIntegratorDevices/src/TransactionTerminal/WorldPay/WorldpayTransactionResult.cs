/*
 * Adapts a TransactionResponse to ITransactionResult the same way the refund result does. The
 * amount is read as hundredths, and the result code is mapped to a status. Card info is built only
 * when the label and the PAN are both non-blank.
 */
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses.Enums;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay;

public sealed class WorldpayTransactionResult : ITransactionResult
{
    private readonly TransactionResponse _transaction;

    /// <summary>
    /// A TotalAmount of 999 yields 9.99.
    /// </summary>
    public decimal CollectedAmount => _transaction.TotalAmount * .01m;

    public TransactionStatusOut TransactionStatusOut => _transaction.TransactionResult.ToTransactionStatusOut();

    public string CreditCardName
    {
        get => _transaction.ApplicationLabel;
        // Setting throws InvalidOperationException; the name comes only from ApplicationLabel.
        set => throw new InvalidOperationException();
    }

    public WorldpayTransactionResult(TransactionResponse transaction)
    {
        _transaction = transaction;
        CreditCardInfo = !string.IsNullOrWhiteSpace(_transaction.ApplicationLabel) && !string.IsNullOrWhiteSpace(_transaction.PAN) ?
            Optional<CreditCardInfo>.Some(new CreditCardInfo(_transaction.ApplicationLabel, _transaction.PAN)) :
            Optional<CreditCardInfo>.None();
    }

    /// <summary>
    /// The payment number is the reply's TranasactionReference.
    /// </summary>
    public string GetPaymentNumber() =>
        _transaction.TranasactionReference;

    public bool VerifyIsSuccess() =>
        TransactionStatusOut == TransactionStatusOut.Authorised;

    public IOptional<CreditCardInfo> CreditCardInfo { get; }

    /// <summary>
    /// Always null; no receipt is attached.
    /// </summary>
    public TerminalReceipt? TerminalReceipt => null;
}
