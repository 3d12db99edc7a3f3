/*
 * Keeps a client provider connected to one endpoint by checking it on a background task every five
 * seconds. StartMonitoring cancels any earlier loop, creates a token linked to application exit
 * and starts MonitorConnectionAsync. That loop reconnects through the provider when it is
 * disconnected and otherwise calls an optional action. StopMonitoring only clears a flag the loop
 * checks, while cancellation from a restart or from application exit also interrupts the wait.
 * Errors from connecting or from the action are logged, and the loop carries on.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Quaratro.Common;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp
{
  [Dependency]
  public sealed class TcpIpConnectionMonitor : ITcpIpConnectionMonitor
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IApplicationExitCancellationTokenManager _applicationExitCancellationTokenManager;
    private Action _additionalLogic;
    /// <summary>
    /// Shared with the running loop; StartMonitoring sets it back to true, so monitoring restarted
    /// after StopMonitoring runs again.
    /// </summary>
    private bool _isTcpIpConnectionMonitorEnabled = true;
    private CancellationTokenSource _monitorCancellationTokenSource;
    private static readonly TimeSpan MonitorCheckInterval = TimeSpan.FromSeconds(5);

    public TcpIpConnectionMonitor(IApplicationExitCancellationTokenManager applicationExitCancellationTokenManager)
    {
      _applicationExitCancellationTokenManager = applicationExitCancellationTokenManager;
    }

    public void StartMonitoring(ITcpClientProvider client, IPEndPoint endPoint)
    {
      using (LoggingManager.SetActionScope("TcpIpConnectionMonitor::Start"))
      {
        Logger.Info("Starting TCP/IP connection monitoring");
        // Calling StartMonitoring again cancels the loop started by the previous call.
        _monitorCancellationTokenSource?.Cancel();
        _monitorCancellationTokenSource?.Dispose();
        // Linked to the application-exit token, so shutdown ends the loop, as does a later
        // StartMonitoring call.
        _monitorCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(_applicationExitCancellationTokenManager.GetCancellationToken());
        _isTcpIpConnectionMonitorEnabled = true;
        var cancellationToken = _monitorCancellationTokenSource.Token;
        // StartNew with an async lambda finishes as soon as the loop first awaits. The returned
        // task is discarded, so MonitorConnectionAsync handles its own errors.
        _ = Task.Factory.StartNew(async () => { await MonitorConnectionAsync(client, endPoint, cancellationToken); });
      }
    }

    public void StartMonitoring(ITcpClientProvider client, IPEndPoint endPoint, Action additionalLogic)
    {
      // The action stays set for later calls to the two-argument StartMonitoring, which does not
      // clear it.
      _additionalLogic = additionalLogic;
      StartMonitoring(client, endPoint);
    }

    public void StopMonitoring()
    {
      using (LoggingManager.SetActionScope("TcpIpConnectionMonitor::Stop"))
      {
        Logger.Info("Triggering TCP/IP connection monitoring stop");
        // The token is not cancelled, so the loop ends only after its current wait, up to five
        // seconds later.
        _isTcpIpConnectionMonitorEnabled = false;
      }
    }

    private async Task MonitorConnectionAsync(ITcpClientProvider clientProvider, IPEndPoint endPoint, CancellationToken cancellationToken)
    {
      using (LoggingManager.SetActionScope("TcpIpConnectionMonitor::Check"))
      {
        try
        {
          while (_isTcpIpConnectionMonitorEnabled && !cancellationToken.IsCancellationRequested)
          {
            try
            {
              // While connected, the action runs on each pass; continue still runs the finally, so
              // these passes are also five seconds apart.
              if (clientProvider.IsCurrentConnected)
              {
                InvokeAdditionalLogicIfAny();
                continue;
              }

              // The stale client is closed first so that Current() creates a new one without
              // timeouts or keep-alive. Connect then blocks this task until it connects or fails.
              clientProvider.CloseCurrent();
              Logger.Info("Trying to connect at {0}.", endPoint);
              clientProvider.Current().Connect(endPoint);
              Logger.Info("Connection result to {0} : {1}.", endPoint, clientProvider.IsCurrentConnected);
            }
            catch (Exception e)
            {
              Logger.Error(e, "An error occurred during connection to {0}", endPoint);
              // A failed client is closed so the next pass starts from a fresh one.
              if (clientProvider.CurrentCanBeClosed())
              {
                clientProvider.CloseCurrent();
              }
            }
            finally
            {
              // The wait follows every pass, whether it succeeded or failed, so the first check
              // runs at once. A cancellation during the wait throws out of the loop to the outer
              // catch.
              await Task.Delay(MonitorCheckInterval, cancellationToken);
            }
          }
        }
        catch (Exception e)
        {
          // A cancelled wait is the normal way out and is logged at debug level; anything else is
          // logged as an error. In both cases the task ends.
          if (TaskHelpers.IsTaskCancelledException(e))
          {
            Logger.Debug("The TCP/IP connection monitor task exited.");
          }
          else
          {
            Logger.Error(e, "Unhandled error occurred when running the TCP/IP connection monitor task");
          }
        }
      }
    }

    private void InvokeAdditionalLogicIfAny()
    {
      try
      {
        // Exceptions from the action are logged and swallowed, so one failure does not stop
        // monitoring.
        _additionalLogic?.Invoke();
      }
      catch (Exception exception)
      {
        Logger.Error(exception, "Unhandled exception occurred on additional logic invoke.");
      }
    }
  }
}
