/*
 * Holds the outcome of a Stripe payment. The payment id, collected amount and payment key are
 * fixed at construction, while success and TransactionStatusOut change only through
 * SetTransactionStatus. CreditCardInfo is always None, and TerminalReceipt is never assigned, so
 * it stays null.
 */
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.Stripe
{
    public class StripeTransactionResult : ITransactionResult
    {
        private readonly string _paymentId;
        private bool _isSuccess;

        public IOptional<CreditCardInfo> CreditCardInfo { get; } = new None<CreditCardInfo>();

        public StripeTransactionResult(string paymentId, decimal amount, string paymentKey)
        {
            _paymentId = paymentId;
            CollectedAmount = amount;
            PaymentKey = paymentKey;
        }

        /// <summary>
        /// Until this is called, success is false and TransactionStatusOut holds the enum's default
        /// value.
        /// </summary>
        public void SetTransactionStatus(bool isSuccess)
        {
            _isSuccess = isSuccess;
            // true maps to Authorised and false to NotProcessed.
            TransactionStatusOut = _isSuccess ? TransactionStatusOut.Authorised : TransactionStatusOut.NotProcessed;
        }

        public decimal CollectedAmount { get; }
        public TransactionStatusOut TransactionStatusOut { get; private set; }

        public string GetPaymentNumber()
        {
            return _paymentId;
        }

        public bool VerifyIsSuccess()
        {
            return _isSuccess;
        }

        public string PaymentKey { get; }
        /// <summary>
        /// The setter is public, so the creator marks cancellation directly, as the Stripe handler
        /// does on failure.
        /// </summary>
        public bool TransactionCancelled { get; set; }
        public TerminalReceipt TerminalReceipt { get; }
    }
}
