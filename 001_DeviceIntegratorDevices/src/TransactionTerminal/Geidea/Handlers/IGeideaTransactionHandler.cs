/*
 * Runs a transaction over the given implementation type and returns the common transaction result.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Handlers
{
    public interface IGeideaTransactionHandler
    {
        ITransactionResult Handle(TransactionDto transactionDto, GeideaImplementationType implementationType);
    }
}
