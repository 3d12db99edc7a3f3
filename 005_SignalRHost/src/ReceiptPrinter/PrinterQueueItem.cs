using System.Threading.Tasks;

namespace SignalRHost.ReceiptPrinter;

/// <summary>
/// Represents a queued item for printing operations that can be processed asynchronously.
/// </summary>
/// <typeparam name="TOutput">The type of output that the print task will return.</typeparam>
public class PrinterQueueItem<TOutput> : IPrinterQueueItem
{
  private readonly Task<TOutput> _action;
   
  /// <summary>
  /// Initializes a new instance of the <see cref="PrinterQueueItem{TOutput}"/> class.
  /// </summary>
  /// <param name="action">The asynchronous printing task to be executed.</param>
  /// <param name="operationId">The unique identifier for this printing operation.</param>
  public PrinterQueueItem(Task<TOutput> action, string operationId)
  {
    // The task is stored without being run. Start is only valid on a task that has not been
    // started yet, such as one created with the Task constructor.
    _action = action;
    OperationId = operationId;
  }
   
  /// <summary>
  /// Starts the execution of the printing task.
  /// </summary>
  public void Invoke()
  {
    // Start returns without waiting for the print task to complete. Calling Invoke a second time
    // throws, because a task can only be started once.
    _action.Start();
  }
   
  /// <summary>
  /// Gets the unique identifier for this printing operation.
  /// </summary>
  public string OperationId { get; }
}
