/*
 * Keeps pending printer operations in a thread-safe FIFO and drains them from one background loop
 * started in the constructor. Enqueue may be called from any thread. On each pass the loop takes
 * at most one item, invokes it, logs and drops any error it raises, and then waits one second. The
 * loop ends when the application-exit token is cancelled, and DisposeAsync only waits briefly for
 * that to happen.
 */
using System.Collections.Concurrent;
using Quaratro.Common;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace SignalRHost.ReceiptPrinter;

/// <summary>
/// One queue serves the whole program, so printer operations are serialised on one monitor.
/// </summary>
[Dependency(LifetimeScope = LifetimeScope.Singleton)]
public sealed class ReceiptPrinterQueue : IReceiptPrinterQueue, IAsyncDisposable
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// The pause follows every pass, whether or not an item was taken. With three items queued at
    /// once, the third is dequeued no sooner than about two seconds after the first.
    /// </summary>
    private static readonly TimeSpan MonitorInterval = TimeSpan.FromSeconds(1);
    private static readonly TimeSpan MonitorCloseTimeout = TimeSpan.FromSeconds(2);

    private readonly ConcurrentQueue<IPrinterQueueItem> _printerQueue;
    private readonly Task _monitorTask;

    public ReceiptPrinterQueue(IApplicationExitCancellationTokenManager applicationExitCancellationTokenManager)
    {
        _printerQueue = new ConcurrentQueue<IPrinterQueueItem>();

        var monitorCancellationToken = applicationExitCancellationTokenManager.GetCancellationToken();
        // Unwrap yields the task of the async loop itself, not the outer task that finishes at the
        // loop's first await, so DisposeAsync waits for the loop's real end.
        _monitorTask = Task.Factory.StartNew(async () => await MonitorAsync(monitorCancellationToken), TaskCreationOptions.LongRunning).Unwrap();
    }

    public void Enqueue(IPrinterQueueItem item)
    {
        using var t = LoggingManager.SetLogFileScope(LogFile.PrinterQueue);
        Logger.Info("Add operation {0} to queue.", item.OperationId);

        _printerQueue.Enqueue(item);
    }

    private async Task MonitorAsync(CancellationToken cancellationToken)
    {
        using var t = LoggingManager.SetLogFileScope(LogFile.PrinterQueue, "QueueMonitor");

        try
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                if (!_printerQueue.IsEmpty && _printerQueue.TryDequeue(out var o))
                {
                    try
                    {
                        Logger.Info("Process operation {0}.", o.OperationId);
                        // Any exception is caught, logged and dropped, so a failed item does not
                        // stop the loop.
                        o.Invoke();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Failed to process operation {0}", o.OperationId);
                    }
                }

                // Cancellation makes this delay throw, which ends the loop through the catch
                // below; items still queued at that point are never processed.
                await Task.Delay(MonitorInterval, cancellationToken);
            }
        }
        catch (Exception ex)
        {
            // Check if this is expected task cancellation.
            if (ex.IsTaskCancelledException())
            {
                Logger.Debug("The receipt printer monitoring queue task exited.");
                return;
            }

            Logger.Error(ex, "Unhandled exception occurred when monitoring the receipt printer queue");
        }
    }

    public async ValueTask DisposeAsync()
    {
        // Returns after at most the close timeout even if the loop is still running, because this
        // method never cancels the loop itself.
        if (await Task.WhenAny(_monitorTask, Task.Delay(MonitorCloseTimeout)) != _monitorTask)
        {
            Logger.Error("Failed to close monitor task.");
        }
    }
}
