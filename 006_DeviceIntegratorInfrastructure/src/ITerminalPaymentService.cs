/*
 * Looks up refund and transaction amounts by payment key. It also records whether a card payment
 * succeeded or failed, with each of these methods returning a bool.
 */
namespace DeviceIntegrator.Infrastructure
{
    public interface ITerminalPaymentService
    {
        decimal GetRefundAmount(string paymentKey);

        decimal GetTransactionAmount(string paymentKey);

        bool CreditCardPaymentSucceed(NotifyCreditCardPaymentRequestSuccess notifyRequest);

        bool CreditCardPaymentFailed(NotifyCreditCardPaymentRequestFailed notifyRequest);
    }
}
