/*
 * Adapts a RefundResponse to ITransactionResult. It reads the amount as hundredths, maps the
 * result code to a status, and exposes card details only when both the label and the PAN are
 * present.
 */
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses.Enums;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay;

public sealed class WorldpayRefundResult : ITransactionResult
{
    private readonly RefundResponse _refund;

    /// <summary>
    /// A TotalAmount of 1250 gives 12.50.
    /// </summary>
    public decimal CollectedAmount => _refund.TotalAmount * .01m;

    public TransactionStatusOut TransactionStatusOut => _refund.TransactionResult.ToTransactionStatusOut();

    public string CreditCardName
    {
        get => _refund.ApplicationLabel;
        // The card name is read-only; any assignment throws.
        set => throw new InvalidOperationException();
    }

    public WorldpayRefundResult(RefundResponse refund)
    {
        _refund = refund;
        // Computed once here, so refund must be non-null.
        CreditCardInfo = !string.IsNullOrWhiteSpace(_refund.ApplicationLabel) && !string.IsNullOrWhiteSpace(_refund.PAN) ?
            Optional<CreditCardInfo>.Some(new CreditCardInfo(_refund.ApplicationLabel, _refund.PAN)) :
            Optional<CreditCardInfo>.None();
    }

    public string GetPaymentNumber() =>
        _refund.TranasactionReference;

    /// <summary>
    /// Only Authorised counts as success.
    /// </summary>
    public bool VerifyIsSuccess() =>
        TransactionStatusOut == TransactionStatusOut.Authorised;

    public IOptional<CreditCardInfo> CreditCardInfo { get; }

    /// <summary>
    /// No receipt is ever provided.
    /// </summary>
    public TerminalReceipt? TerminalReceipt => null;
}
