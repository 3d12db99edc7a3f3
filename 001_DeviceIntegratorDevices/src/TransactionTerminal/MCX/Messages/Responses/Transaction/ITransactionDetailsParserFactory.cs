/*
 * Supplies a transaction details parser through a parameterless Create call.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Transaction
{
    public interface ITransactionDetailsParserFactory
    {
        ITransactionDetailsParser Create();
    }
}
