/*
 * Keeps a TCP connection to one endpoint and reads incoming data in the background.
 * ConnectAndStartListen starts a loop that waits 500 ms after each pass. Each pass either
 * reconnects the provider's current client when it is not connected or, when data is waiting,
 * reads it through the network stream reader and raises DataReceived. Only one loop may run at a
 * time; a second start is logged and ignored until StopListen runs.
 */
using System;
using System.Threading.Tasks;
using Quaratro.Common;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using Logger = NLog.Logger;

namespace DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp
{
    [Dependency]
    public sealed class TcpIpListener : ITcpIpListener
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #region Fields

        private static readonly TimeSpan ListenInterval = TimeSpan.FromMilliseconds(500);

        private readonly IApplicationExitCancellationTokenManager _applicationExitCancellationTokenManager;
        private readonly INetworkStreamReader _networkStreamReader;
        /// <summary>
        /// Guards the enabled flag and the token source so that start and stop cannot interleave.
        /// </summary>
        private readonly object _listenLock = new object();
        /// <summary>
        /// One source per run, linked to the application exit token, so either StopListen or
        /// application exit cancels it.
        /// </summary>
        private System.Threading.CancellationTokenSource _listenCancellationTokenSource;
        private bool _isTcpIpListenerEnabled;

        #endregion

        #region Properties

        public event EventHandler<SocketReceivedDataArgs> DataReceived;

        #endregion

        #region Construction

        public TcpIpListener(IApplicationExitCancellationTokenManager applicationExitCancellationTokenManager, INetworkStreamReader networkStreamReader)
        {
            _applicationExitCancellationTokenManager = applicationExitCancellationTokenManager;
            _networkStreamReader = networkStreamReader;
        }

        #endregion

        #region Methods

        public void ConnectAndStartListen(ITcpClientProvider tcpClientProvider, System.Net.IPEndPoint endPoint)
        {
            using (LoggingManager.SetLogFileScope(LogFile.TcpIpListener, nameof(TcpIpListener) + "::Start"))
            {
                Logger.Info("Connect and Start listen {0}", endPoint);
                System.Threading.CancellationToken cancellationToken;
                lock (_listenLock)
                {
                    if (_isTcpIpListenerEnabled)
                    {
                        Logger.Error("TCP/IP listning already started");
                        return;
                    }

                    _isTcpIpListenerEnabled = true;
                    // Each run gets its own token because the flag alone is not enough. After a
                    // quick stop and restart the flag is true again, but the old loop's cancelled
                    // token still ends it.
                    _listenCancellationTokenSource = System.Threading.CancellationTokenSource.CreateLinkedTokenSource(_applicationExitCancellationTokenManager.GetCancellationToken());
                    cancellationToken = _listenCancellationTokenSource.Token;
                }
                // Passing the token to StartNew means a run cancelled before it is scheduled never
                // starts.
                Task.Factory.StartNew(async () => await ListenSocketAsync(tcpClientProvider, endPoint, cancellationToken), cancellationToken);
            }
        }

        /// <summary>
        /// Clears the flag and cancels the token of the running loop, so that loop ends on its
        /// next pass, and the current client is left as it is.
        /// </summary>
        public void StopListen()
        {
            using (LoggingManager.SetActionScope(nameof(TcpIpListener) + "::Stop"))
            {
                Logger.Info("Triggering the TCP/IP listener stop");
                lock (_listenLock)
                {
                    _isTcpIpListenerEnabled = false;
                    if (_listenCancellationTokenSource != null)
                    {
                        _listenCancellationTokenSource.Cancel();
                        _listenCancellationTokenSource.Dispose();
                        _listenCancellationTokenSource = null;
                    }
                }
            }
        }

        #endregion

        #region Private methods

        private async Task ListenSocketAsync(ITcpClientProvider tcpClientProvider, System.Net.IPEndPoint endPoint, System.Threading.CancellationToken cancellationToken)
        {
            using (LoggingManager.SetActionScope(nameof(TcpIpListener) + "::Check"))
            {
                try
                {
                    while (_isTcpIpListenerEnabled && !cancellationToken.IsCancellationRequested)
                    {
                        try
                        {
                            #region Checking

                            if (!tcpClientProvider.IsCurrentConnected)
                            {
                                // Closes the stale client before connecting again. The Connect
                                // call blocks this loop until it succeeds or throws.
                                tcpClientProvider.CloseCurrent();

                                Logger.Info("Trying to connect at {0}.", endPoint);
                                tcpClientProvider.Current().Connect(endPoint);
                                Logger.Info("Connection result to {0}: {1}.", endPoint, tcpClientProvider.IsCurrentConnected);
                                // Continue still passes through finally, so the next check waits
                                // one interval.
                                continue;
                            }

                            var dataStream = tcpClientProvider.Current().GetStream();
                            // Reads only when bytes are already waiting, so the loop does not wait
                            // on an idle stream.
                            if (dataStream.DataAvailable && dataStream.CanRead)
                            {
                                var commandBytes = _networkStreamReader.Read(dataStream);

                                // Handlers run on this background loop. An exception thrown by a
                                // handler is caught below and may close the connection.
                                DataReceived?.Invoke(this, new SocketReceivedDataArgs(commandBytes));
                            }
                        }
                        #endregion
                        #region Error handling

                        catch (Exception e)
                        {
                            Logger.Error(e, "An error occurred during connection to {0}.", endPoint);

                            // Closes only when the provider allows it, so that the next pass can
                            // reconnect.
                            if (tcpClientProvider.CurrentCanBeClosed())
                            {
                                tcpClientProvider.CloseCurrent();
                            }
                        }

                        #endregion
                        #region Throttle

                        finally
                        {
                            // Once the token is cancelled this delay throws, and the exception
                            // leaves through the outer catch, ending the loop.
                            await Task.Delay(ListenInterval, cancellationToken);
                        }

                        #endregion
                    }
                }
                catch (Exception e)
                {
                    // Cancellation is the normal way out and is logged at debug level only. Any
                    // other error ends the loop after an error log.
                    if (e.IsTaskCancelledException())
                    {
                        Logger.Debug("The TCP/IP listner task exited.");
                        return;
                    }

                    Logger.Error(e, "Unhandled error occurred when running the TCP/IP listner task");
                }
            }
        }
        #endregion
    }
}
