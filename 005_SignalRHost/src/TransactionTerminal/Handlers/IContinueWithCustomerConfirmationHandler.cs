/*
 * Handler contract that continues a transaction when given the customer confirmation DTO.
 */
namespace SignalRHost.TransactionTerminal.Handlers;

public interface IContinueWithCustomerConfirmationHandler
{
    void Handle(ContinueWithCustomerConfirmationDto input);
}
