/*
 * Records card payment results as local operations and later marks the matching operations as
 * processed.
 */
namespace SignalRHost.Base;

public interface ITransactionLocalDbService
{
    void SaveNewOperationIntoLocalDb(TransactionTerminalResponse toReturn, CardPaymentDtoEx cardPaymentDto);
    void MarkOperationAsProceed(ConfirmPaymentDto confirmPaymentDto);
}
