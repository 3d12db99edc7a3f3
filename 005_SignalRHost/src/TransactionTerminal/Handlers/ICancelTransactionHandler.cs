/*
 * Handle cancels a transaction without input, and IsCancellationSupported reports whether
 * cancellation is available.
 */
namespace SignalRHost.TransactionTerminal.Handlers;

public interface ICancelTransactionHandler
{
    void Handle();
    bool IsCancellationSupported();
}
