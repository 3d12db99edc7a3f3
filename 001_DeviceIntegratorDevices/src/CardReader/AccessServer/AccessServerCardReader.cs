/*
 * Relays card numbers from a remote access server to local SignalR clients. Initialize opens a
 * classic SignalR client connection to the configured address and proxies its "notificationHub".
 * On start it subscribes with this station's endpoint id. Each "sendCardNumber" message then goes
 * through Push to every client of the local hub. When the remote connection closes, a reconnect is
 * scheduled three seconds later on the thread pool, and Dispose detaches that handler before
 * stopping.
 */
using System;
using System.Threading;
using Quaratro.Common.Devices;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNetCore.SignalR;
using NLog;

namespace DeviceIntegrator.Devices.CardReader.AccessServer
{
    [DeviceAttribute(DeviceKind.CardReader, "AccessServerCardReader", "Access Server Card Reader",
        typeof(ICardReaderSettings), typeof(IAccessServerCardReaderSettings))]
    public class AccessServerCardReader : BaseCardReader
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private HubConnection _hubConnection;
        private IHubProxy _hub;
        private readonly IAccessServerCardReaderSettings _accessServerCardReaderSettings;
        private readonly IStationContextProvider _stationContextProvider;

        public AccessServerCardReader(
            IAccessServerCardReaderSettings accessServerCardReaderSettings,
            IHubContext hubContext,
            IStationContextProvider stationContextProvider)
            : base(hubContext)
        {
            _stationContextProvider = stationContextProvider;
            _accessServerCardReaderSettings = accessServerCardReaderSettings;
        }

        public override void Push(object data)
        {
            using (LoggingManager.SetActionScope("Broadcast"))
            {
                try
                {
                    // The card number is sent with an empty userUniqueHash; the task is discarded,
                    // so the catch covers only exceptions raised while starting the send.
                    _ = _hubContext.Clients.All.SendAsync(SendCardScanResultHubMethod, new { cardNumber = data.ToString(), userUniqueHash = string.Empty });
                    Logger.Info("Broadcasted card scan to all subscribed consumers: {0}", new { cardNumber = data.ToString(), userUniqueHash = string.Empty }.Dump());
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Failed to broadcast {0}", data?.Dump());
                }
            }
        }
        public override bool Initialize()
        {
            Logger.Info("AccessServerCardReader initialization");
            var adress = _accessServerCardReaderSettings.AccessServerIp;
            try
            {
                _hubConnection = new HubConnection(adress);
                _hub = _hubConnection.CreateHubProxy("notificationHub");
                _hubConnection.Closed += OnHubConnectionClosed;
                _hubConnection.Reconnected += OnReconnected;
                _hub.On<string>("sendCardNumber", OnSendCardNumber);
                // StartConnection logs and absorbs its own failures, so Initialize returns true
                // once the handlers are wired, even if the first start fails.
                StartConnection();
                return true;
            }
            catch (Exception e)
            {
                _hubConnection.Closed -= OnHubConnectionClosed;
                _hubConnection.Reconnected -= OnReconnected;
                _hubConnection.Dispose();
                Logger.Error(e, "Cannot communicate with AccessServer ({0})", adress);
                return false;
            }
        }
        public override void Dispose()
        {
            if (_hubConnection != null)
            {
                // Detaching Closed before Stop keeps the stop from queuing a reconnect through
                // OnHubConnectionClosed.
                _hubConnection.Closed -= OnHubConnectionClosed;
                _hubConnection.Reconnected -= OnReconnected;
                _hubConnection.Stop();
            }
            _hub = null;
            _hubConnection = null;
        }
        private void StartConnection()
        {
            try
            {
                // Subscribe is invoked in a continuation that runs after Start completes or fails.
                // Wait blocks until that continuation returns, which covers the Invoke call but
                // not completion of the Subscribe task it returns.
                _hubConnection.Start().ContinueWith(x => _hub.Invoke("Subscribe", _stationContextProvider.Get().EndpointId)).Wait();
            }
            catch (AggregateException ae)
            {
                Logger.Error(ae, ae.Message);
                var inner = ae.InnerException;
                while (inner != null)
                {
                    Logger.Error(inner, inner.Message);
                    inner = inner.InnerException;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to start connection");
            }
        }
        private void OnSendCardNumber(string cardNumber)
        {
            using (LoggingManager.SetActionScope("SendCardNumber"))
            {
                Logger.Info("Card number {0} scanned", cardNumber);
                Push(cardNumber);
            }
        }
        private void OnHubConnectionClosed()
        {
            Logger.Info("SignalR connection closed");
            // The 3-second delay runs on a thread-pool thread so the Closed callback returns at
            // once; StartConnection then blocks that worker while it connects.
            ThreadPool.QueueUserWorkItem(x =>
            {
                Thread.Sleep(3000);
                StartConnection();
            });
        }
        private void OnReconnected()
        {
            Logger.Info("SignalR connection reconnected");
        }
    }
}
