/*
 * Reports a card payment outcome, either success or failure, along with its response and
 * transaction id.
 */
namespace SignalRHost.TransactionTerminal.Handlers;

public interface ICardPaymentNotifier
{
    void NotifySuccessPayment(CardPaymentResponse paymentResponse, string transactionId);
    void NotifyFailedPayment(CardPaymentResponse paymentResponse, string transactionId);
}
