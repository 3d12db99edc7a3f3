/*
 * Handler contract that opens the cash drawer and reports the outcome as a bool.
 */
namespace SignalRHost.ReceiptPrinter.Handlers;

public interface IOpenCashDrawerHandler
{
    bool Handle();
}
