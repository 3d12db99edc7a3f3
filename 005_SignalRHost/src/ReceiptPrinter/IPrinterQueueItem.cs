/*
 * A unit of work for the receipt printer queue, identified by OperationId and run through Invoke.
 */
namespace SignalRHost.ReceiptPrinter;

public interface IPrinterQueueItem
{
    string OperationId { get; }
    void Invoke();
}
