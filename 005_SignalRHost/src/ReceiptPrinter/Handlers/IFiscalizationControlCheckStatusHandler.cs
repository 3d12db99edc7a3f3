/*
 * Handler contract for a fiscalization control status check; it takes no input and returns
 * nothing.
 */
namespace SignalRHost.ReceiptPrinter.Handlers;

public interface IFiscalizationControlCheckStatusHandler
{
    void Handle();
}
