/*
 * Runs one transaction and returns the common transaction result.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisCore
{
    public interface IMonerisTransactionExecutor
    {
        ITransactionResult ExecuteTransaction(TransactionDto transactionDto);
       
    }
}
