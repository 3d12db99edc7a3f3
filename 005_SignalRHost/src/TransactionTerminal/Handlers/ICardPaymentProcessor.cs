/*
 * Processes a ProcessCardPaymentRequest and returns the resulting CardPaymentResponse.
 */
namespace SignalRHost.TransactionTerminal.Handlers;

public interface ICardPaymentProcessor
{
    CardPaymentResponse Handle(ProcessCardPaymentRequest paymentRequest);
}
