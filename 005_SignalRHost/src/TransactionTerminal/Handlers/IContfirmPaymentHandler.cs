/*
 * Handler contract that confirms a payment from a ConfirmPaymentDto and reports the outcome as a
 * bool.
 */
namespace SignalRHost.TransactionTerminal.Handlers;

public interface IContfirmPaymentHandler
{
    bool Handle(ConfirmPaymentDto input);
}
