namespace DeviceIntegrator.Devices.TransactionTerminal.Refunds;

/// <summary>
/// A card refund sent by the client. TransactionId is the payment key of the original payment;
/// Amount is replaced by the amount the payment service returns for it before the terminal runs.
/// PaymentNumber and PaymentDateTime identify the original payment on the terminal.
/// </summary>
public sealed class RefundRequest
{
    public string TransactionId { get; set; }
    public decimal Amount { get; set; }
    public string PaymentNumber { get; set; }
    public DateTime PaymentDateTime { get; set; }
    public long UserId { get; set; }
    public string UserNumber { get; set; }
}
