/*
 * Builds payment and refund requests through two static factories; the constructors are private,
 * so every instance is created through one of them.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Common;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Payment
{
    public class AydenPaymentRequest : IAdyenRequest
    {
        private const string REFUND_PAYMENT_TYPE = "Refund";
        /// <summary>
        /// A plain payment gets a fresh GUID as its sale transaction id and leaves PaymentData
        /// null.
        /// </summary>
        public static AydenPaymentRequest Payment(decimal amount, string currencyCode)
        {
            return new(amount, currencyCode);
        }
        
        /// <summary>
        /// A refund reuses the caller's transaction id and marks PaymentData with the Refund type.
        /// </summary>
        public static AydenPaymentRequest Refund(decimal amount, string currencyCode, string transactionId)
        {
            return new(amount, currencyCode, transactionId);
        }
        
        private AydenPaymentRequest(decimal amount, string currencyCode)
        {
            SaleData = new SaleData(Guid.NewGuid().ToString());
            // PaymentTransaction takes the currency first and the amount second, the reverse of
            // this constructor's order.
            PaymentTransaction = new PaymentTransaction(currencyCode, amount);
        }
        
        private AydenPaymentRequest(decimal amount, string currencyCode, string transactionId)
        {
            SaleData = new SaleData(transactionId);
            PaymentTransaction = new PaymentTransaction(currencyCode, amount);
            PaymentData = new AydenPaymentData(REFUND_PAYMENT_TYPE);
        }

        public SaleData SaleData { get; }
        public PaymentTransaction PaymentTransaction { get; set; }
        public AydenPaymentData PaymentData { get; }
    }
}
