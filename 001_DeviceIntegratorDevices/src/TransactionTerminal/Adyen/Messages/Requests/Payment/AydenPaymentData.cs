/*
 * Payment data block naming the payment type; AydenPaymentRequest sets it only for refunds.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Payment
{
    public class AydenPaymentData
    {
        public AydenPaymentData(string paymentType)
        {
            PaymentType = paymentType;
        }

        public string PaymentType { get; }
    }
}
