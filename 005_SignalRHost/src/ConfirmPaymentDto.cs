/*
 * Request data naming the payment, receipt and transaction to confirm.
 */
namespace SignalRHost
{
    public class ConfirmPaymentDto
    {
        public string PaymentNumber { set; get; }

        public string ReceiptNumber { set; get; }

        public string TransactionId { get; set; }
    }
}
