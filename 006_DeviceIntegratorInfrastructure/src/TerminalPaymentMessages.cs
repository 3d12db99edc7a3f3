namespace DeviceIntegrator.Infrastructure;

/// <summary>
/// Payment notification body posted to the sales web service; only the two sealed subclasses set
/// IsSuccess and Amount.
/// </summary>
public abstract class NotifyCreditCardPaymentRequest
{
    protected NotifyCreditCardPaymentRequest(string paymentKey, string paymentNumber, string selectedCcName = null, string selectedCcNumber = null, bool isRefund = false, TerminalReceipt terminalReceipt = null)
    {
        PaymentKey = paymentKey;
        PaymentNumber = paymentNumber;
        SelectedCcName = selectedCcName;
        SelectedCcNumber = selectedCcNumber;
        IsRefund = isRefund;
        TerminalReceipt = terminalReceipt;
    }

    public string PaymentKey { get; }

    public string PaymentNumber { get; }

    public string SelectedCcName { get; }

    public string SelectedCcNumber { get; }

    public bool IsRefund { get; }

    public bool IsSuccess { get; protected set; }

    public decimal? Amount { get; protected set; }

    /// <summary>
    /// Settable unlike the other properties, so a receipt can be attached after construction.
    /// </summary>
    public TerminalReceipt TerminalReceipt { get; set; }
}

public class TerminalReceipt
{
    public string ReceiptAsString { get; set; }
}

public sealed class NotifyCreditCardPaymentRequestSuccess : NotifyCreditCardPaymentRequest
{
    /// <summary>
    /// A success always carries an amount; the payment number is optional here though the base
    /// takes it positionally.
    /// </summary>
    public NotifyCreditCardPaymentRequestSuccess(decimal amount, string paymentKey, string paymentNumber = null, string selectedCcName = null, string selectedCcNumber = null, bool isRefund = false, TerminalReceipt terminalReceipt = null) : base(paymentKey, paymentNumber, selectedCcName, selectedCcNumber, isRefund, terminalReceipt)
    {
        IsSuccess = true;
        Amount = amount;
    }
}

public sealed class NotifyCreditCardPaymentRequestFailed : NotifyCreditCardPaymentRequest
{
    public NotifyCreditCardPaymentRequestFailed(string paymentKey, string paymentNumber = null, string selectedCcName = null, string selectedCcNumber = null, bool isRefund = false, TerminalReceipt terminalReceipt = null) : base(paymentKey, paymentNumber, selectedCcName, selectedCcNumber, isRefund, terminalReceipt)
    {
        // A failed notification always sends a null Amount.
        IsSuccess = false;
        Amount = null;
    }
}
