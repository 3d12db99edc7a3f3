/*
 * Handler contract that continues a transaction when given the signature verification DTO.
 */
namespace SignalRHost.TransactionTerminal.Handlers;

public interface IContinueTransactionAfterSignatureVerificationHandler
{
    void Handle(ContinueTransactionAfterSignatureVerificationDto input);
}
