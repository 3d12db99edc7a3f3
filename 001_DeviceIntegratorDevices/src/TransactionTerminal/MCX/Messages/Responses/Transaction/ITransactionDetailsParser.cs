/*
 * Parses a details string into a TransactionDetails outcome object.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Outcomes;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Transaction
{
    public interface ITransactionDetailsParser
    {
        TransactionDetails Parse(string details);
    }
}
