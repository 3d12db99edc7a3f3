/*
 * Handler contract that answers whether a copy can be printed, taking no input.
 */
namespace SignalRHost.ReceiptPrinter.Handlers;

public interface ICheckIfCanPrintCopyHandler
{
    bool Handle();
}
