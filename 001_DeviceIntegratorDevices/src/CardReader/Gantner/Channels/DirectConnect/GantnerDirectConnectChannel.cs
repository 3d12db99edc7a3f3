/*
 * Drives a card reader through a DirectConnect JSON interface. Send posts a request and blocks on
 * an AutoResetEvent keyed by the request id until OnCommandReceived, running on the communication
 * controller's callback, stores the response values in fields and signals the event. The public
 * getters then return those fields. Init starts a keep-alive loop that, every eight seconds,
 * connects and logs in, probes or reopens the device, and tears down the connection and asks the
 * service controller for a restart after ten idle minutes or repeated open failures. Login, open
 * and last-activity state are shared between that loop and the event handlers.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Quaratro.Common;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Request;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response;
using DeviceIntegrator.Devices.Protocols.Gantner.Controllers;
using DeviceIntegrator.Devices.Protocols.Gantner.Enums;
using DeviceIntegrator.Infrastructure.Wrappers;
using NLog;
using LockerInfo = DeviceIntegrator.Devices.CardReader.Gantner.Dto.LockerInfo;

namespace DeviceIntegrator.Devices.CardReader.Gantner.Channels.DirectConnect
{
    public abstract class GantnerDirectConnectChannel : GantnerChannel, IGantnerChannel
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly TimeSpan KeepAliveInterval = TimeSpan.FromSeconds(8);
        private static readonly TimeSpan KeepAliveTaskDisposeTimeout = TimeSpan.FromSeconds(2);

        private const string DirectConnectClientName = "DeviceIntegrator.DC.Client";
        /// <summary>
        /// Compared in minutes against the time since the last response, notification or login; see
        /// DoesLastNotificationExceedMaxIdleTime.
        /// </summary>
        private const int MaxIdleTimeAfterLastNotificationInMinutes = 10;
        private const string DefaultPassword = "GAT";
        /// <summary>
        /// Milliseconds a waited request blocks for its response; WAITER_DOUBLE_TIMEOUT is 4000.
        /// </summary>
        private const int WAITER_TIMEOUT = 2000;

        protected readonly string _deviceId;
        private readonly ITime _time;
        protected readonly IGantnerCardReaderSettings _gantnerCardReaderSettings;
        protected readonly ManagedDeviceType _deviceType;
        private readonly IDirectConnectServiceController _serviceController;
        private readonly IApplicationExitCancellationTokenManager _applicationExitsCancellationTokenManager;
        private int _autoScanInterval;
        /// <summary>
        /// Maps the string form of a pending request id to the event its response will set. Entries
        /// exist only while Send is waiting.
        /// </summary>
        private readonly Dictionary<string, AutoResetEvent> _commandWaiter;

        protected bool _isLoggedIn;
        protected bool _isOpened;
        private Task? _keepAliveTask;
        private CancellationTokenSource? _keepAliveCancellationTokenSource;
        protected LockerInfo _lockerInfo;
        protected bool _lockerInfoWritten;
        /// <summary>
        /// Manual-reset, so once login completes it stays signalled until Disconnect resets it.
        /// </summary>
        private readonly ManualResetEvent _loginWaiter;
        protected readonly ManualResetEvent _openWaiter;
        private bool _resetSucceeded;
        private readonly MainController<GenericRequest, GenericResponse> _communicationMainCtrl;
        /// <summary>
        /// Refreshed by every response, notification and login completion, and read by the idle
        /// check of the keep-alive loop.
        /// </summary>
        private DateTime _lastReceivedNotification;
        private bool _lastDeviceCheckResult;
        /// <summary>
        /// Counts consecutive failed opens. The loop restarts the service once it exceeds
        /// MaxOpenDeviceFailures, that is on the fourth failure in a row, and Disconnect resets it
        /// to zero.
        /// </summary>
        private int _openDeviceFailureCounter;
        private const int MaxOpenDeviceFailures = 3;

        private string _cardUniqueNumber = string.Empty;
        private string _lastErrorCode = string.Empty;
        private string _lastErrorDescription = string.Empty;
        private readonly object _sendLockObj = new object();
        private readonly object _receiveLockObj = new object();
        private readonly int WAITER_DOUBLE_TIMEOUT = WAITER_TIMEOUT * 2;

        protected GantnerDirectConnectChannel(
            ITime time,
            IGantnerCardReaderSettings gantnerCardReaderSettings,
            ManagedDeviceType deviceType,
            IEndDateSynchronizer endDateSynchronizer,
            ILockerNumber lockerNumber,
            IDirectConnectServiceController serviceController,
            IApplicationExitCancellationTokenManager applicationExitsCancellationTokenManager,
            bool silentMode)
            : base(
                endDateSynchronizer,
                lockerNumber)
        {
            // The instance is obtained by a resource name, and its four events are wired to this
            // channel's handlers. The finalizer removes the same four handlers.
            _communicationMainCtrl = MainController<GenericRequest, GenericResponse>.GetInstance("DeviceIntegrator.Devices.CardReader.Gantner.Channels.DirectConnect.Commands.txt");
            _communicationMainCtrl.CommunicationController.LoginCompleted += CommunicationController_LoginCompleted;
            _communicationMainCtrl.CommunicationController.CommandReceived += CommunicationController_CommandReceived;
            _communicationMainCtrl.CommunicationController.NotificationReceived += CommunicationController_NotificationReceived;
            _communicationMainCtrl.JsonInterfaceController.ClientDisconnected += JsonInterfaceController_ClientDisconnected;

            _commandWaiter = new Dictionary<string, AutoResetEvent>();
            _loginWaiter = new ManualResetEvent(false);
            _openWaiter = new ManualResetEvent(false);
            _time = time;
            _gantnerCardReaderSettings = gantnerCardReaderSettings;
            _deviceType = deviceType;
            _serviceController = serviceController;
            _applicationExitsCancellationTokenManager = applicationExitsCancellationTokenManager;
            // Each request carries this id, e.g. "DeviceIntegrator.DC.Client:" followed by the
            // device type.
            _deviceId = $"{DirectConnectClientName}:{_deviceType}";
            _signalHelper = new DirectConnectSignalHelper(_deviceId, silentMode, _communicationMainCtrl);
            _lastReceivedNotification = _time.Now();
            _lastDeviceCheckResult = true;
        }

        ~GantnerDirectConnectChannel()
        {
            // Returns early when the controller was never assigned, so the unsubscribe calls below
            // cannot hit a null reference.
            if (_communicationMainCtrl?.CommunicationController == null)
                return;

            _communicationMainCtrl.CommunicationController.CommandReceived -= CommunicationController_CommandReceived;
            _communicationMainCtrl.CommunicationController.NotificationReceived -= CommunicationController_NotificationReceived;
            _communicationMainCtrl.CommunicationController.LoginCompleted -= CommunicationController_LoginCompleted;
            _communicationMainCtrl.JsonInterfaceController.ClientDisconnected -= JsonInterfaceController_ClientDisconnected;
        }

        public override int AutoScanInterval => _autoScanInterval;

        /// <summary>
        /// True while the unwrapped keep-alive loop runs, and false before Init and after the loop
        /// has exited.
        /// </summary>
        public override bool IsActive => _keepAliveTask != null && !_keepAliveTask.IsCompleted;

        public override void ClearLastErrorCode()
        {
            Send("CR_ClearLastErrorCodeRequest", wait: true, waiterTimeout: WAITER_TIMEOUT);
        }

        public override void CloseDevice()
        {
            try
            {
                // The response handler sets _isOpened to false only when the removal succeeds.
                // Exceptions are logged and not rethrown, so teardown sequences carry on to
                // Disconnect.
                Send("DC_QuickRemoveDeviceRequest", wait: true, waiterTimeout: WAITER_DOUBLE_TIMEOUT);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Failed to close the device {0}", _communicationMainCtrl?.JsonInterfaceController?.Target);
            }
        }

        public override void DisableAutoScan()
        {
            var parameterSet = new Dictionary<string, object>()
            {
                { "propertyName", "AutoScanEnabled" },
                { "value", false }
            };

            Send("CR_SetCardReaderPropertyRequest", parameterSet, wait: true, waiterTimeout: WAITER_TIMEOUT);
            // Reading the properties back refreshes _autoScanInterval and _lastErrorCode from the
            // device's answer.
            Send("CR_GetCardReaderPropertiesRequest", wait: true, waiterTimeout: WAITER_TIMEOUT);
        }

        public override void Dispose()
        {
            // Blocks until the keep-alive loop stops or its two-second wait runs out, and then
            // closes the interface and resets the connection state.
            AsyncHelper.RunSync(DisposeKeepAliveTaskAsync);
            Disconnect();
        }

        public override void EnableAutoScan()
        {
            var parameterSet = new Dictionary<string, object>()
            {
                { "propertyName", "AutoScanEnabled" },
                { "value", true }
            };

            Send("CR_SetCardReaderPropertyRequest", parameterSet, wait: true, waiterTimeout: WAITER_TIMEOUT);
            // As in DisableAutoScan, the read-back makes AutoScanInterval report the device's
            // value.
            Send("CR_GetCardReaderPropertiesRequest", wait: true, waiterTimeout: WAITER_TIMEOUT);
        }

        public override string GetCardUniqueNumber()
        {
            // Cleared first, so a request that times out returns an empty string, while a failed
            // response makes the handler store null.
            _cardUniqueNumber = string.Empty;
            Send("CR_GetCardUniqueNumberRequest", wait: true, waiterTimeout: WAITER_TIMEOUT);
            return _cardUniqueNumber;
        }

        public override string GetLastErrorCode()
        {
            Send("CR_GetCardReaderPropertiesRequest", wait: true, waiterTimeout: WAITER_TIMEOUT);
            // The properties response updates this field only when it succeeds, so a failed or
            // timed-out request returns the previous code.
            return _lastErrorCode;
        }

        public override string GetLastErrorDescription()
        {
            // A failed response sets the description to null; a timeout leaves the earlier value.
            Send("CR_GetLastErrorDescriptionRequest", wait: true, waiterTimeout: WAITER_DOUBLE_TIMEOUT);
            return _lastErrorDescription;
        }

        public override LockerInfo GetLockerInfo()
        {
            // Reset to null so that a timed-out request yields null rather than an earlier
            // locker's data.
            _lockerInfo = null;
            Send("CR_GetLockerInfoRequest", wait: true, waiterTimeout: WAITER_DOUBLE_TIMEOUT);
            return _lockerInfo;
        }

        bool IGantnerChannel.OpenDevice()
        {
            // The wait is WAITER_DOUBLE_TIMEOUT plus the keep-alive interval: 4000 + 8000 = 12000
            // ms. After the wait it returns whatever _isOpened holds, whether or not the event was
            // set.
            var addSecondsToWaiter = Convert.ToInt32(KeepAliveInterval.TotalMilliseconds);
            _openWaiter.WaitOne(WAITER_DOUBLE_TIMEOUT + addSecondsToWaiter);
            return _isOpened;
        }

        public override void Init()
        {
            // Linking the application exit token to a private source lets both application exit
            // and Dispose cancel the same loop.
            var cancellationTokenSource = _applicationExitsCancellationTokenManager.GetCancellationToken();
            _keepAliveCancellationTokenSource = new CancellationTokenSource();
            cancellationTokenSource.Register(() => { _keepAliveCancellationTokenSource.Cancel(); });

            // StartNew with an async lambda returns an outer task that finishes at the first
            // await, so it is unwrapped and IsActive and the dispose wait follow the loop itself.
            _keepAliveTask = Task.Factory.StartNew(
                async () => { await KeepConnectionAliveAsync(_keepAliveCancellationTokenSource.Token); },
                TaskCreationOptions.LongRunning).Unwrap();
        }

        public override bool ResetDevice()
        {
            // Stays false on a timeout. The handler sets it true only for a successful response
            // whose Result converts to true.
            _resetSucceeded = false;
            Send("CR_ResetDeviceRequest", wait: true, waiterTimeout: WAITER_DOUBLE_TIMEOUT);
            return _resetSucceeded;
        }

        public override void SetAutoScanInterval(int interval)
        {
            var parameterSet = new Dictionary<string, object>();
            parameterSet.Add("propertyName", "AutoScanInterval");
            parameterSet.Add("value", interval);

            // Example: SetAutoScanInterval(500) sends 500, and AutoScanInterval then shows
            // whatever the following read-back returns.
            Send("CR_SetCardReaderPropertyRequest", parameterSet, wait: true, waiterTimeout: WAITER_TIMEOUT);
            Send("CR_GetCardReaderPropertiesRequest", wait: true, waiterTimeout: WAITER_TIMEOUT);
        }

        protected void SignalWaiter(string reqId)
        {
            // A response whose id has no entry, for example one arriving after Send timed out and
            // removed its waiter, is ignored.
            var waiter = _commandWaiter.ContainsKey(reqId) ? _commandWaiter[reqId] : null;
            waiter?.Set();
        }

        private async Task DisposeKeepAliveTaskAsync()
        {
            try
            {
                if (_keepAliveTask == null)
                    return;

                using (LoggingManager.SetActionScope("Dispose::KeepAlive"))
                {
                    Logger.Info("Stopping the keep connection alive task.");

                    _keepAliveCancellationTokenSource?.Cancel();
                    // Cancels the loop and waits at most two seconds; if the loop is still running
                    // it is logged, and disposal continues anyway.
                    var completedTask = await Task.WhenAny(_keepAliveTask, Task.Delay(KeepAliveTaskDisposeTimeout));
                    if (completedTask != _keepAliveTask)
                        Logger.Error("Failed to dispose the keep alive task.");
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Exception occurred on disposing the keep alive task");
            }
        }

        protected virtual void OnCommandReceived(CommandResponse response)
        {
            Logger.Debug("Received command response: {0}", response?.Dump());

            // Each case stores its result before signalling the waiter, so the blocked Send sees
            // the new field value when it wakes.
            switch (response.Caption)
            {
                case "DC_QuickInitCardWriterDeviceResponse":
                {
                    _isOpened = response.RequestStatus.Successful;
                    SignalWaiter(response.RequestId.ToString());
                    break;
                }
                case "DC_QuickRemoveDeviceResponse":
                {
                    // A successful removal means the device is closed, so the flag is the inverse
                    // of success; a failed removal leaves it marked open.
                    _isOpened = !response.RequestStatus.Successful;
                    SignalWaiter(response.RequestId.ToString());
                    break;
                }
                case "CR_SetCardReaderPropertyResponse":
                {
                    SignalWaiter(response.RequestId.ToString());
                    break;
                }
                case "CR_GetCardReaderPropertiesResponse":
                {
                    // CheckIfDeviceIsResponding sets this to false before its probe, so it ends up
                    // true only when a successful properties response arrives.
                    _lastDeviceCheckResult = response.RequestStatus.Successful;

                    if (response.RequestStatus.Successful)
                    {
                        // A missing or null LastErrorCode becomes an empty string.
                        _lastErrorCode = (response.Parameters.ContainsKey("LastErrorCode") ? response.Parameters["LastErrorCode"] ?? String.Empty : String.Empty).ToString();
                        _autoScanInterval = Convert.ToInt32(response.Parameters["AutoScanInterval"] ?? 0);
                    }

                    SignalWaiter(response.RequestId.ToString());
                    break;
                }
                case "CR_GetLastErrorDescriptionResponse":
                {
                    _lastErrorDescription = response.RequestStatus.Successful ? 
                        (response.Parameters["Result"] ?? String.Empty).ToString() : null;
                    SignalWaiter(response.RequestId.ToString());
                    break;
                }
                case "CR_ClearLastErrorCodeResponse":
                {
                    SignalWaiter(response.RequestId.ToString());
                    break;
                }
                case "CR_GetCardUniqueNumberResponse":
                {
                    _cardUniqueNumber = response.RequestStatus.Successful ? 
                        (response.Parameters["Result"] ?? String.Empty).ToString() : null;
                    SignalWaiter(response.RequestId.ToString());
                    break;
                }
                case "CR_ResetDeviceResponse":
                {
                    // Both the request status and the Result parameter must be true; a null Result
                    // counts as false.
                    _resetSucceeded = response.RequestStatus.Successful && Convert.ToBoolean(response.Parameters["Result"] ?? false);
                    SignalWaiter(response.RequestId.ToString());
                    break;
                }
            }
        }

        protected virtual void OnNotificationReceived(CommandBase notification)
        {
            if (notification.Caption == "CR_CardDetectedNotification")
            {
                // Card-detected notifications with no parameters are dropped.
                if (notification.Parameters.Count > 0)
                {
                    var eventArgs = new ChannelCardDetectedEventArgs(
                        (notification.Parameters["CardMemberNumber"] ?? String.Empty).ToString(),
                        (notification.Parameters["CardUniqueNumber"] ?? String.Empty).ToString(),
                        null,
                        null);

                    // The card handler runs on a separate task, so the notification callback
                    // returns without waiting for card processing.
                    Task.Factory.StartNew(() => { OnCardDetected(eventArgs); });
                }
            }
        }

        protected void Send(string caption, Dictionary<string, object> parameters = null, bool wait = true, int waiterTimeout = WAITER_TIMEOUT)
        {
            Logger.Debug("Sending request caption: {0}, parameters: {1}", caption, parameters);

            // The lock is held through the whole wait, so Send calls run one at a time and each
            // can block for up to its timeout, for example 4000 ms for a reset.
            lock (_sendLockObj)
            {
                var request = new GenericRequest
                {
                    Caption = caption,
                    UniqueDeviceId = _deviceId
                };

                if (parameters != null)
                    request.Parameters = parameters;

                if (wait)
                {
                    var autoResetEvent = new AutoResetEvent(false);
                    // The waiter is registered before the request is sent, so a fast response can
                    // still find it.
                    _commandWaiter.Add(request.Id.ToString(), autoResetEvent);
                    _communicationMainCtrl.CommunicationController.Send(request);
                    // The WaitOne result is ignored, and a timeout falls through exactly like a
                    // response. Callers tell the two apart only through the fields they reset
                    // beforehand.
                    autoResetEvent.WaitOne(waiterTimeout);
                    autoResetEvent.Dispose();
                    _commandWaiter.Remove(request.Id.ToString());
                }
                else
                {
                    _communicationMainCtrl.CommunicationController.Send(request);
                }
            }
        }

        private void CommunicationController_CommandReceived(CommandBase command)
        {
            lock (_receiveLockObj)
            {
                // Responses are handled one at a time under their own lock, and each one counts as
                // activity for the idle check.
                _lastReceivedNotification = _time.Now();
                OnCommandReceived((CommandResponse)command);
            }
        }

        private void CommunicationController_LoginCompleted(bool loginSuccessful)
        {
            // Initialization commands are sent whether or not login succeeded. The waiter is set
            // last, so Connect wakes only after _isLoggedIn has its new value.
            _communicationMainCtrl.CommunicationController.SendInitializationCommands();
            _isLoggedIn = loginSuccessful;
            _lastReceivedNotification = _time.Now();
            _loginWaiter.Set();
        }

        private void CommunicationController_NotificationReceived(CommandBase command)
        {
            _lastReceivedNotification = _time.Now();
            OnNotificationReceived(command);
        }

        private void Connect()
        {
            // Invalid settings throw here, and the keep-alive loop's general catch logs the
            // exception and retries on the next tick.
            if (!TryParseConfiguration(_gantnerCardReaderSettings, out var configuration))
            {
                throw new InvalidOperationException("Unable to connect, invalid GAT direct connect address.");
            }

            bool connected = true;

            // Open json interface.
            if (!_communicationMainCtrl.JsonInterfaceController.IsConnected)
            {
                // The interface is opened only when it is not already connected; when it already
                // is, connected stays true and login is still attempted.
                connected = _communicationMainCtrl.JsonInterfaceController.Open(
                    configuration.Address,
                    configuration.Port,
                    _gantnerCardReaderSettings.StartFrame,
                    _gantnerCardReaderSettings.EndFrame,
                    DefaultPassword,
                    DirectConnectClientName);
            }

            // Login into DirectConnect.
            if (!_isLoggedIn && connected)
            {
                // Pauses 4000 ms before logging in, then waits up to another 4000 ms for
                // LoginCompleted. When the login times out, _isLoggedIn stays false.
                Thread.Sleep(WAITER_DOUBLE_TIMEOUT);
                _communicationMainCtrl.CommunicationController.SendLoginRequest();
                _loginWaiter.WaitOne(WAITER_DOUBLE_TIMEOUT);
            }
        }

        private static bool TryParseConfiguration(IGantnerCardReaderSettings settings, out ChannelConfiguration configuration)
        {
            var addressString = settings?.DirectConnectIpAndPort;

            try
            {
                if (string.IsNullOrWhiteSpace(addressString))
                {
                    Logger.Error("Invalid configuration - empty GAT direct connect address");
                    configuration = default;
                    return false;
                }

                var tokens = addressString.Split(':');
                if (tokens.Length != 2)
                {
                    Logger.Error("Invalid configuration - missing port in the GAT direct connect address ({0}). Expected eg. 127.0.0.1:8238", addressString);
                    configuration = default;
                    return false;
                }

                var ip = tokens[0];
                var port = tokens[1];

                if (!IPAddress.TryParse(ip, out var address))
                {
                    Logger.Error("Failed to convert '{0}' to IP address.", ip);
                    configuration = default;
                    return false;
                }

                if (!int.TryParse(port, out int result))
                {
                    Logger.Error("Failed to convert '{0}' to port number", port);
                    configuration = default;
                    return false;
                }

                configuration = new ChannelConfiguration(address, result);
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception occurred on parsing configuration ({0}).", addressString);
                configuration = default;
                return false;
            }
        }

        private void Disconnect()
        {
            try
            {
                // Close json interface.
                if (_communicationMainCtrl.JsonInterfaceController.IsConnected)
                    _communicationMainCtrl.JsonInterfaceController.Close();

                // Reset the connection (and login and open) state so next time it will reconnect.
                _isOpened = false;
                // Resetting the failure count means the restart threshold is counted again from
                // zero after every disconnect.
                _openDeviceFailureCounter = 0;
                _isLoggedIn = false;

                // Resetting both events makes the next Connect and OpenDevice wait for fresh
                // signals instead of passing straight through.
                _openWaiter.Reset();
                _loginWaiter.Reset();

                // Removes any pending waiter entries; the lock-holding Send still removes its own
                // entry after its wait ends.
                _commandWaiter.Clear();
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Exception occurred on disconnection from device {0}", _communicationMainCtrl?.JsonInterfaceController?.Target);
            }
        }

        private void JsonInterfaceController_ClientDisconnected()
        {
            Logger.Warn("DirectConnect client has disconnected.");
        }

        private void CheckIfConnectionIsAlive()
        {
            // A connected and logged-in client needs nothing more; otherwise the channel connects,
            // or retries its login.
            if (_communicationMainCtrl.JsonInterfaceController.IsConnected &&
                _isLoggedIn)
                return;

            Connect();

            if (_isLoggedIn)
            {
                Logger.Info("DirectConnect client has connected.");
            }
            else
            {
                Logger.Warn("DirectConnect client has not logged in.");
                // A failed login is torn down here so the next tick starts from a closed
                // interface.
                Disconnect();
            }
        }

        private void CheckIfDeviceIsResponding()
        {
            // Device checks run only after the connection step of the same tick has left the
            // client connected and logged in.
            if (!_communicationMainCtrl.JsonInterfaceController.IsConnected ||
                !_isLoggedIn)
                return;

            if (_isOpened)
            {
                // The keep-alive request is not waited on; the properties request that follows is
                // the real liveness probe, and its handler decides the result.
                Send("DC_KeepAliveRequest", wait: false, waiterTimeout: WAITER_TIMEOUT);
                _lastDeviceCheckResult = false;
                Send("CR_GetCardReaderPropertiesRequest", wait: true, waiterTimeout: WAITER_TIMEOUT);
                if (_lastDeviceCheckResult)
                    return;

                // When the probe failed or timed out, the device is closed and execution falls
                // through to reopen it on the same tick.
                CloseDevice();
            }

            if (!OpenDevice())
            {
                _openDeviceFailureCounter++;
                Logger.Error("DirectConnect failed to open the device {0}", _deviceType);
            }
            else
            {
                _openDeviceFailureCounter = 0;
            }
        }

        private bool DoesLastNotificationExceedMaxIdleTime()
        {
            // Example: with the last activity eleven minutes ago and the interface still
            // connected, this returns true; a disconnected interface never counts as idle.
            return _time.DiffFromNow(_lastReceivedNotification).TotalMinutes > MaxIdleTimeAfterLastNotificationInMinutes &&
                   _communicationMainCtrl.JsonInterfaceController.IsConnected;
        }

        private async Task KeepConnectionAliveAsync(CancellationToken cancellationToken)
        {
            using (LoggingManager.SetActionScope("KeepAlive::" + _communicationMainCtrl.JsonInterfaceController.Target))
            {
                Logger.Info("New keep alive task started");

                try
                {
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        try
                        {
                            // Idle resets take priority, so on such a tick the connection and
                            // device checks are skipped.
                            if (DoesLastNotificationExceedMaxIdleTime())
                            {
                                Logger.Warn("Haven't received notification for more than {0} minutes => reset connection.",
                                    MaxIdleTimeAfterLastNotificationInMinutes);

                                CloseDevice();
                                Disconnect();

                                // Once cancellation is requested the loop breaks before asking for
                                // a service restart.
                                if (cancellationToken.IsCancellationRequested)
                                    break;

                                if (!_serviceController.TryRestart())
                                    Logger.Warn("Failed to restart the GAT connect service");
                            }
                            else
                            {
                                CheckIfConnectionIsAlive();
                                CheckIfDeviceIsResponding();

                                // Reached after more than three failed opens in a row; the same
                                // teardown and restart sequence as the idle case follows.
                                if (!_isOpened && _openDeviceFailureCounter > MaxOpenDeviceFailures)
                                {
                                    CloseDevice();
                                    Disconnect();

                                    if (cancellationToken.IsCancellationRequested)
                                        break;

                                    if (!_serviceController.TryRestart())
                                        Logger.Warn("Failed to restart the GAT connect service");
                                }
                            }
                        }
                        catch (SocketException connectException)
                        {
                            Logger.Error(connectException,
                                "Exception occurred when keeping the connection alive, the device might not be available. Restart will be performed.");
                            CloseDevice();
                            Disconnect();

                            // After a socket error the channel restarts the service unless
                            // cancellation is underway. Other exceptions only tear down the
                            // connection, and the next tick reconnects.
                            if (!cancellationToken.IsCancellationRequested && !_serviceController.TryRestart())
                                Logger.Warn("Failed to restart the GAT connect service");
                        }
                        catch (Exception exception)
                        {
                            CloseDevice();
                            Disconnect();
                            Logger.Error(exception, "Exception occurred when keeping the connection alive.");
                        }
                        finally
                        {
                            // With a cancelled token this delay throws, including after a break,
                            // so loop exit always passes through the outer catch.
                            await Task.Delay(KeepAliveInterval, cancellationToken);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Cancellation is the normal way out and is logged only at debug level;
                    // anything else is logged as an error.
                    if (exception.IsTaskCancelledException())
                    {
                        Logger.Debug("The keep alive task exited.");
                    }
                    else
                    {
                        Logger.Error(exception, "Unhandled exception occurred when keeping the connection alive");
                    }
                }
                finally
                {
                    // Runs on every exit, so the device is closed and the connection state is
                    // reset whenever the loop ends.
                    CloseDevice();
                    Disconnect();
                }
            }
        }

        /// <summary>
        /// Holds the address and port parsed from the settings; default values are returned only
        /// together with false.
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
