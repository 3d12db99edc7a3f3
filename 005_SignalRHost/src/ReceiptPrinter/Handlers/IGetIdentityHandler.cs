/*
 * Handler contract that returns the printer identity as a string, taking no input.
 */
namespace SignalRHost.ReceiptPrinter.Handlers;

public interface IGetIdentityHandler
{
    string Handle();
}
