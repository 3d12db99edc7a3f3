/*
 * A printer queue that accepts work items through Enqueue and is disposed asynchronously.
 */
namespace SignalRHost.ReceiptPrinter;

public interface IReceiptPrinterQueue : IAsyncDisposable
{
    void Enqueue(IPrinterQueueItem item);
}
