/*
 * Asynchronously checks a transaction id against a read-only dictionary of strings to bools, and
 * takes a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public interface ITransactionStatusHandler
    {
        Task<bool> IsTransactionValid(string transactionId, IReadOnlyDictionary<string, bool> transactionStatusesDictionary, CancellationToken cancellationToken);
    }
}
