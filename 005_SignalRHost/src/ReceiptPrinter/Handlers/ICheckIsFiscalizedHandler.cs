/*
 * Handler contract that returns whether the printer is fiscalized, taking no input.
 */
namespace SignalRHost.ReceiptPrinter.Handlers;

public interface ICheckIsFiscalizedHandler
{
    bool Handle();
}
