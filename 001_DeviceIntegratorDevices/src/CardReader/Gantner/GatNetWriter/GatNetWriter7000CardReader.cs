/*
 * Connects a card-writer device over a JSON direct-connect channel, registers it, reacts to card
 * events and broadcasts each recognised card scan to SignalR clients. Initialize parses an
 * "ip:port" setting, connects, authenticates, registers the writer under a per-instance GUID, and
 * only then subscribes to the channel's events. An incoming card-detected event is turned into a
 * decimal card number and a locker number, and the pair is sent to every connected client. Dispose
 * removes the device, disconnects and unsubscribes, and a disconnect event also triggers it.
 * Locker and end-date work goes to the first injected system whose IsOnline flag fits the
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Quaratro.Common.Devices;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.ActionHandlers;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Communicator;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.DirectConnect;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.EndDate;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Lockers;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.MessageParsers.Notifications;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using Microsoft.AspNetCore.SignalR;
using NLog;
using LogManager = NLog.LogManager;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter
{
    [Device(DeviceKind.CardReader, nameof(GatNetWriter7000CardReader), nameof(GatNetWriter7000CardReader), typeof(ICardReaderSettings), typeof(INetWriterSettings))]
    public sealed class GatNetWriter7000CardReader : ICardReader, IGatNetWriter7000
    {
        /// <summary>
        /// Passed as the last argument of the channel's Connect call in Initialize, before the
        /// authentication request is sent.
        /// </summary>
        private const string AuthenticationRequestAPassword = "GAT";
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Generated once per instance and sent as the device id in every request: registration,
        /// beep, LED, removal, and the locker and end-date calls. A new instance registers under a
        /// different id.
        /// </summary>
        private readonly Guid _uniqueDeviceId = Guid.NewGuid();
        private readonly IDirectConnectJsonCommunicator _directConnect;
        private readonly IActionHandler<AuthenticationRequestA, AuthenticationResponseB> _authActionHandler;
        private readonly IActionHandler<DirectConnectQuickInitCardWriterDeviceRequest, DirectConnectQuickInitCardWriterDeviceResponse> _addDeviceActionHandler;
        private readonly IActionHandler<QuickRemoveDeviceRequest, QuickRemoveDeviceResponse> _quickRemoveDeviceHandler;
        private readonly IActionHandler<SetLEDOnRequest> _ledHandler;
        private readonly IActionHandler<SetBeepOnRequest> _beepHandler;
        private readonly IEnumerable<ILockerSystem> _lockerSystems;
        private readonly IEnumerable<IEndDateSystem> _dateSystems;
        private readonly IEnumerable<IHexCardNumberConverter> _cardNumberConverters;
        private readonly INotificationParser _notificationParser;
        private readonly IHubContext _hubContext;
        private readonly ICardReaderSettings _cardReaderSettings;
        private readonly INetWriterSettings _settings;

        /// <summary>
        /// Set from the registration result in Initialize and reset to false in Dispose.
        /// </summary>
        private bool _isActive = false;

        public GatNetWriter7000CardReader(IHubContext hubContext,
            IActionHandler<AuthenticationRequestA, AuthenticationResponseB> authActionHandler,
            IActionHandler<DirectConnectQuickInitCardWriterDeviceRequest, DirectConnectQuickInitCardWriterDeviceResponse> addDeviceActionHandler,
            IActionHandler<QuickRemoveDeviceRequest, QuickRemoveDeviceResponse> quickRemoveDeviceHandler,
            IActionHandler<SetLEDOnRequest> ledHandler,
            IActionHandler<SetBeepOnRequest> beepHandler,
            INotificationParser notificationParser,
            ICardReaderSettings cardReaderSettings,
            INetWriterSettings settings,
            IDirectConnectJsonCommunicator directConnect,
            IEnumerable<ILockerSystem> lockerSystems,
            IEnumerable<IEndDateSystem> dateSystems,
            IEnumerable<IHexCardNumberConverter> cardNumberConverters)
        {
            _hubContext = hubContext;
            _settings = settings;
            _directConnect = directConnect;
            _lockerSystems = lockerSystems;
            _dateSystems = dateSystems;
            _cardNumberConverters = cardNumberConverters;
            _addDeviceActionHandler = addDeviceActionHandler;
            _quickRemoveDeviceHandler = quickRemoveDeviceHandler;
            _ledHandler = ledHandler;
            _beepHandler = beepHandler;
            _notificationParser = notificationParser;
            _cardReaderSettings = cardReaderSettings;
            _authActionHandler = authActionHandler;
        }

        /// <summary>
        /// Gives feedback on the registered device. On success it plays one beep (skipped in silent
        /// mode) and lights the LED green with value 900. On failure it repeats a beep and a red
        /// LED with value 300 three times.
        /// </summary>
        public void DoOnCardScan(bool isSuccess)
        {
            if (isSuccess)
            {
                if (!_settings.SilentMode)
                {
                    _beepHandler.Handle(new SetBeepOnRequest(_uniqueDeviceId.ToString(), new BeepParameter(300)));
                }

                _ledHandler.Handle(new SetLEDOnRequest(_uniqueDeviceId.ToString(), new LedParameter(LedColor.Green, 900)));
            }
            else
            {
                // Three rounds with a 400 ms sleep after each one block the calling thread for
                // about 3 × 400 = 1200 ms.
                for (int i = 0; i < 3; i++)
                {
                    if (!_settings.SilentMode)
                    {
                        _beepHandler.Handle(new SetBeepOnRequest(_uniqueDeviceId.ToString(), new BeepParameter(300)));
                    }

                    _ledHandler.Handle(new SetLEDOnRequest(_uniqueDeviceId.ToString(), new LedParameter(LedColor.Red, 300)));
                    // Spaces the red pulses so that each beep and LED command is separate from the
                    // next.
                    Thread.Sleep(400);
                }
            }
        }

        /// <summary>
        /// Each step depends on the one before it: parse the endpoint, connect, authenticate,
        /// register the device, then subscribe. A false result at any step stops the sequence.
        /// Exceptions are logged, and false is returned instead of the exception being thrown.
        /// </summary>
        public bool Initialize()
        {
            try
            {
                if (!TryParseConfiguration(_settings, out var configuration))
                {
                    return false;
                }

                Logger.Debug("Connecting the TCP client to {0}:{1}", configuration.Address, configuration.Port);
                // Frame delimiters come from the settings and are passed along with the parsed
                // address and port.
                _directConnect.Connect(configuration.Address, configuration.Port, _settings.StartFrame, _settings.EndFrame, AuthenticationRequestAPassword);

                var authResponse = _authActionHandler.Handle(new AuthenticationRequestA());
                // Both flags must be true; a successful request that reports no login still counts
                // as a failed authentication.
                if (!authResponse.RequestStatus.Successful || !authResponse.LoggedIn)
                {
                    Logger.Warn("GAT Net writer 7000 card reader failed to authenticate {0}", authResponse.Dump());
                    return false;
                }

                var response = _addDeviceActionHandler.Handle(new DirectConnectQuickInitCardWriterDeviceRequest(
                    _uniqueDeviceId.ToString(),
                    new DeviceInformationParameter("GATNetWriter", _settings.NetWriterIp, _settings.NetWriterPort)));

                // The device counts as active only if the registration request itself succeeded.
                _isActive = response.RequestStatus.Successful;
                if (!_isActive)
                {
                    Logger.Warn("GAT Net writer 7000 card reader failed to initialize: {0}", response?.Dump());
                    return false;
                }

                // Handlers are attached last, so card events are handled only after the device is
                // registered under _uniqueDeviceId.
                _directConnect.OnEventReceive += Communicator_OnEventReceive;
                _directConnect.OnDisconnected += Communicator_OnDisconnected;

                Logger.Info("GAT Net writer 7000 card reader has initialized successfully");
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occurred during GAT Net writer 7000 card reader initialization.");
                // Detaches both handlers on the exception path, so a failed Initialize does not
                // keep reacting to channel events.
                _directConnect.OnEventReceive -= Communicator_OnEventReceive;
                _directConnect.OnDisconnected -= Communicator_OnDisconnected;
                return false;
            }
        }

        private static bool TryParseConfiguration(INetWriterSettings settings, out ChannelConfiguration configuration)
        {
            var address = settings?.IpAddress;
            try
            {
                if (string.IsNullOrWhiteSpace(address))
                {
                    Logger.Error("Invalid configuration - empty GAT direct connect address");
                    configuration = default;
                    return false;
                }

                var parts = address.Split(':');
                if (parts.Length != 2)
                {
                    Logger.Error("Invalid configuration - missing port in the GAT direct connect address ({0}). Expected eg. 127.0.0.1:8238", address);
                    configuration = default;
                    return false;
                }

                var ipString = parts[0];
                var portString = parts[1];
                if (!IPAddress.TryParse(ipString, out var ip))
                {
                    Logger.Error("Failed to convert '{0}' to IP address.", ipString);
                    configuration = default;
                    return false;
                }

                if (!int.TryParse(portString, out var port))
                {
                    Logger.Error("Failed to convert '{0}' to port number", portString);
                    configuration = default;
                    return false;
                }

                configuration = new ChannelConfiguration(ip, port);
                return true;
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Exception occurred on parsing configuration ({0}).", address);
                configuration = default;
                return false;
            }
        }

        /// <summary>
        /// Sends the removal request for this device id and then disconnects. Errors are logged and
        /// not thrown again. The finally block detaches both handlers even when removal or
        /// disconnect throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Logger.Info("Remove device {0}", _uniqueDeviceId);
                _quickRemoveDeviceHandler.Handle(new QuickRemoveDeviceRequest(_uniqueDeviceId.ToString()));

                Logger.Info("Disconnecting from the TCP client.");
                _directConnect.Disconnect();

                _isActive = false;
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "An error occurred during device dispose.");
            }
            finally
            {
                _directConnect.OnEventReceive -= Communicator_OnEventReceive;
                _directConnect.OnDisconnected -= Communicator_OnDisconnected;
            }
        }

        /// <summary>
        /// Runs inside a logging scope named after the sender's target. A card-detected
        /// notification is the only one that leads to further work. The other known notifications
        /// are logged at info level. Anything else is logged at debug level, including a null parse
        /// result, which matches no type pattern and falls to default. All exceptions are caught
        /// here, so a bad message never escapes into the channel's event raising.
        /// </summary>
        private void Communicator_OnEventReceive(DirectConnectJsonCommunicator sender, string message)
        {
            using (LoggingManager.SetActionScope("DataReceived::" + sender?.Target))
            {
                try
                {
                    var notification = _notificationParser.Parse(message);

                    switch (notification)
                    {
                        case Messagaes.Notifications.NetWriterConnectionLostNotification:
                            Logger.Info("Received event 'Card reader disconnected': {0}", message);
                            break;
                        case Messagaes.Notifications.NetWriterConnectionReopenedNotification:
                            Logger.Info("Received event 'Card reader reconnected': {0}", message);
                            break;
                        case Messagaes.Notifications.NetWriterCardDetectedNotification detectedNotification:
                            Logger.Info("Received event 'Card reader detected a card': {0}", message);
                            HandleDetectedCard(detectedNotification);
                            break;
                        case Messagaes.Notifications.NetWriterCardLostNotification:
                            Logger.Info("Received event 'Card removed from card reader': {0}", message);
                            break;
                        default:
                            Logger.Debug("Not handled card reader event {0} received {1}", notification?.GetType().FullName, message);
                            break;
                    }
                }
                catch (Exception exception)
                {
                    Logger.Error(exception, "Unhandled exception occured when handling {0}", message);
                }
            }
        }

        /// <summary>
        /// Stops at the first step that fails. A null notification or null parameters give a null
        /// UID. That null still goes to the converter, and if the converter throws, the exception
        /// is caught there and false is returned.
        /// </summary>
        private void HandleDetectedCard(Messagaes.Notifications.NetWriterCardDetectedNotification cardDetected)
        {
            var carrierUID = cardDetected?.Parameters?.DataCarrierUID;
            if (!TryConvertToCardNumber(carrierUID, out var cardNumber))
            {
                Logger.Warn("Failed to get the card number for card {0}", carrierUID);
                return;
            }

            Logger.Info("Card {0} detected", cardNumber);

            if (!TryGetLockerNumber(cardDetected, cardNumber, out var lockerNumber))
            {
                Logger.Warn("Failed to get the locker number for card {0}", cardNumber);
                return;
            }

            Push(cardNumber, lockerNumber);
        }

        /// <summary>
        /// In online mode the locker number comes from the first locker system marked online. If
        /// there is no such system, First throws, the exception is caught and false is returned.
        /// Offline, the first nonzero LN in the card data is used. For entries with LN 0 and 12 the
        /// result is "12".
        /// </summary>
        private bool TryGetLockerNumber(Messagaes.Notifications.NetWriterCardDetectedNotification cardDetected, string cardNumber, out string lockerNumber)
        {
            if (_settings.IsOnline)
            {
                try
                {
                    var relaxxSystem = _lockerSystems.First(x => x.IsOnline);
                    lockerNumber = relaxxSystem.GetLockerNumber(_uniqueDeviceId.ToString(), cardNumber);
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "An Error occurred during read locker number form Relaxx.");
                    lockerNumber = null;
                    return false;
                }
            }

            // A null CardData falls back to an empty collection, so the loop simply does not run.
            foreach (var cardData in cardDetected.Parameters?.CardData ?? [])
            {
                if (cardData.LN != 0)
                {
                    lockerNumber = cardData.LN.ToString();
                    return true;
                }
            }

            // No nonzero LN still counts as success, so the scan is broadcast with an empty locker
            // number.
            lockerNumber = string.Empty;
            return true;
        }

        /// <summary>
        /// Picks the first converter whose IsReversalEncoded equals the IsHexReversal setting. If
        /// none matches, or the conversion throws, the result is false and cardNumber is null.
        /// </summary>
        private bool TryConvertToCardNumber(string carrierUid, out string cardNumber)
        {
            try
            {
                cardNumber = _cardNumberConverters.First(x => x.IsReversalEncoded == _settings.IsHexReversal).ConvertToDecimal(carrierUid);
                Logger.Debug("Converted carrier UID ({0}) to cardNumber '{1}'", carrierUid, cardNumber);
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to convert carrier UID ({0}) to cardNumber", carrierUid);
                cardNumber = null;
                return false;
            }
        }

        /// <summary>
        /// Sends an anonymous object with properties cardNumber and lockerNumber to all connected
        /// hub clients as the "sendCardScanResult" message. Failures are logged and not thrown
        /// again.
        /// </summary>
        private void Push(string cardNumber, string lockerNumber)
        {
            using (LoggingManager.SetActionScope("Broadcast"))
            {
                try
                {
                    var scanResult = new
                    {
                        cardNumber,
                        lockerNumber
                    };

                    _hubContext.Clients.All.SendAsync("sendCardScanResult", scanResult);
                    Logger.Info("Broadcasted card scan to all subscribed consumers: {0}", scanResult.Dump());
                }
                catch (Exception exception)
                {
                    Logger.Error(exception, "Failed to broadcast {0}", new { cardNumber, lockerNumber }.Dump());
                }
            }
        }

        /// <summary>
        /// Detaches both handlers before calling Dispose. Dispose still tries the removal request
        /// and Disconnect, and it logs their errors itself.
        /// </summary>
        private void Communicator_OnDisconnected(object sender)
        {
            try
            {
                _directConnect.OnEventReceive -= Communicator_OnEventReceive;
                _directConnect.OnDisconnected -= Communicator_OnDisconnected;
                Logger.Error("Direct connect is disconnected, device will be disposed");
                Dispose();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to handle disconnect");
            }
        }

        /// <summary>
        /// True only when the SelectedCardReader setting equals this class name, ignoring case. For
        /// example, "gatnetwriter7000cardreader" matches, and a null setting does not.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return nameof(GatNetWriter7000CardReader).Equals(_cardReaderSettings.SelectedCardReader, StringComparison.InvariantCultureIgnoreCase);
            }
        }

        /// <summary>
        /// Uses the first end-date system whose IsOnline equals the setting. If none matches, First
        /// throws InvalidOperationException, which this method does not catch.
        /// </summary>
        public void SynchronizeEndDate(string cardNumber, DateTime startDate, DateTime endDate)
        {
            var endDateSystem = _dateSystems.First(x => x.IsOnline == _settings.IsOnline);
            endDateSystem.SynchronizeEndDate(_uniqueDeviceId.ToString(), cardNumber, startDate, endDate);
        }

        /// <summary>
        /// Looks up by this instance's device id through the first locker system that fits the
        /// online setting. This method does not catch the exception thrown when no system matches.
        /// </summary>
        public string GetLockerNumber(string cardNumber)
        {
            var lockerSystem = _lockerSystems.First(x => x.IsOnline == _settings.IsOnline);
            return lockerSystem.GetLockerNumber(_uniqueDeviceId.ToString(), cardNumber);
        }

        /// <summary>
        /// Clears the locker number for this device id, choosing the locker system the same way as
        /// GetLockerNumber.
        /// </summary>
        public void ClearLockerNumber()
        {
            var lockerSystem = _lockerSystems.First(x => x.IsOnline == _settings.IsOnline);
            lockerSystem.ClearLockerNumber(_uniqueDeviceId.ToString());
        }

        /// <summary>
        /// Holds the parsed endpoint. The default value, with a null address and port 0, is what
        /// the failed parse paths put in the out parameter.
        /// </summary>
        private struct ChannelConfiguration
        {
            public ChannelConfiguration(IPAddress address, int port)
            {
                Address = address;
                Port = port;
            }

            public IPAddress Address { get; }

            public int Port { get; }
        }
    }
}
