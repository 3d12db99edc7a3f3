/*
 * Synchronous contract that performs a check and returns its result as a boolean.
 */
namespace SignalRHost.FingerprintScanner.Handlers;

public interface ICheckHandler
{
    bool Handle();
}
