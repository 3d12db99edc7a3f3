/*
 * Wraps a TCP connection to the DirectConnect service, sending requests as framed JSON bytes and
 * raising incoming JSON messages as events. Incoming bytes go into a buffer that yields each
 * complete message delimited by StartOfFrame and EndOfFrame. Each message is then routed by its
 * IsNotification and IsResponse flags to OnEventReceive or OnResponseReceive. Connect should run
 * first, because it sets the frame bytes used in both directions and the Password that the
 * authentication handler reads. Action handlers share an instance and attach to its events around
 * each request.
 */
using System;
using System.Net;
using DeviceIntegrator.Devices.Protocols.Gantner;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.DirectConnect;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.TcpIp;
using DeviceIntegrator.Infrastructure.Validation;
using Newtonsoft.Json.Linq;
using NLog;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Communicator;

[Dependency]
public sealed class DirectConnectJsonCommunicator : IDirectConnectJsonCommunicator
{
    /// <summary>
    /// Raised for messages flagged as a response and not as a notification. Handlers subscribe
    /// around a request and filter by message type themselves.
    /// </summary>
    public event Action<DirectConnectJsonCommunicator, string> OnResponseReceive;
    public event Action<DirectConnectJsonCommunicator, string> OnEventReceive;
    public event Action<DirectConnectJsonCommunicator> OnDisconnected;

    public byte StartOfFrame { get; set; }
    public byte EndOfFrame { get; set; }
    public string Password { get; set; }
    public string Target => _tcpIpAsyncConnector?.Target;

    public DirectConnectJsonCommunicator(TcpIpAsyncConnector tcpIpAsyncConnector, IJsonBytesSerializer jsonBytesSerializer)
    {
        _tcpIpAsyncConnector = tcpIpAsyncConnector;
        _jsonBytesSerializer = jsonBytesSerializer;

        // Set in the constructor, before any Connect call, so every connection attempt uses these
        // limits.
        _tcpIpAsyncConnector.OpenTimeout = OPEN_TIMEOUT;
        _tcpIpAsyncConnector.ReceiveTimeout = RECEIVE_TIMEOUT;
        _tcpIpAsyncConnector.DataReceived += TcpIpAsyncConnector_DataReceived;
        _tcpIpAsyncConnector.Disconnected += TcpIpAsyncConnector_Disconnected;
    }

    private void TcpIpAsyncConnector_Disconnected(TcpIpAsyncConnector obj)
    {
        Logger.Info("The TCP clinet disconnected");
        // Handlers that are waiting for a reply use this event to stop waiting early.
        OnDisconnected?.Invoke(this);
    }

    private void TcpIpAsyncConnector_DataReceived(TcpIpAsyncConnector sender, byte[] data)
    {
        using (var context = Quaratro.Common.Logs.LoggingManager.SetActionScope($"DataReceived::{sender?.Target}"))
        {
            try
            {
                // Exceptions from parsing or from subscribers are caught here so that a bad
                // message does not escape into the connector's receive path.
                ProcessReceivedData(data);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Faield to process received data from the TCP client at {0}", sender?.Target);
            }
        }
    }

    private void ProcessReceivedData(byte[] receivedData)
    {
        Logger.Debug("TCP client received some data");

        // Bytes are appended first because one TCP read can hold part of a message or several
        // messages. The loop then takes each complete frame now buffered, and a trailing partial
        // frame waits for more data.
        _gatMessageBuffer.AddByteData(receivedData);

        while (_gatMessageBuffer.TryGetMessage(StartOfFrame, EndOfFrame, out var message))
        {
            Logger.Debug("Processing received message: {0}", message);

            HandleReceivedMessage(message);
        }

        Logger.Debug("Finished processing received message");
    }

    private void HandleReceivedMessage(string message)
    {
        // Messages of two characters or fewer are dropped. The shortest JSON object, "{}", is
        // exactly two characters, so only messages with content reach the parser.
        if (message == null || message == string.Empty || message.Length <= 2) 
            return;

        // A message that is not a JSON object throws here. That ends the while loop in
        // ProcessReceivedData, and the exception is logged in TcpIpAsyncConnector_DataReceived.
        var jtoken = JObject.Parse(message);
        var isNotification = jtoken["IsNotification"].Value<bool>();
        var isResponse = jtoken["IsResponse"].Value<bool>();

        // A notification without the response flag goes to OnEventReceive, and a response without
        // the notification flag goes to OnResponseReceive. A message with both flags or neither is
        // only logged and dropped.
        if (isNotification)
        {
            if (isResponse)
                Logger.Debug("Notification responses are not allowed: {0}", message);

            else
                HandleReceivedEvent(message);

            return;
        }

        if (isResponse)
        {
            HandleReceivedResponse(message);
            return;
        }

        Logger.Debug("Non-notification data must be marked as a response: {0}", message);
    }

    private void HandleReceivedResponse(string text)
    {
        try
        {
            // The delegate is copied to a local first, so a handler that detaches on another
            // thread between the null check and the call cannot cause a null invocation.
            var onResponseReceive = OnResponseReceive;

            if (onResponseReceive == null)
            {
                Logger.Debug("No subscribers for received response {0}.", text);
                return;
            }

            Logger.Debug("Handling received response {0}", text);
            // Subscriber exceptions are caught below so they do not stop the loop from handling
            // the remaining buffered messages.
            onResponseReceive(this, text);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Exception occurred when handling received response {0}.", text);
        }
    }

    private void HandleReceivedEvent(string text)
    {
        try
        {
            var onEventReceive = OnEventReceive;

            if (onEventReceive == null)
            {
                Logger.Debug("No subscribers for received event {0}.", text);
                return;
            }

            Logger.Debug("Handling received event {0}", text);
            onEventReceive(this, text);

        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Exception occurred when handling received event {0}.", text);
        }
    }

    public void Send<TRequest>(TRequest request)
    {
        // When not connected, the request is dropped with only a debug log, and callers waiting
        // for a reply then run into their own timeout.
        if (!_tcpIpAsyncConnector.IsConnected)
        {
            Logger.Debug("Unable to send, not connected to {0}.", _tcpIpAsyncConnector.Destination);
            return;
        }

        // Wraps the serialized JSON between StartOfFrame and EndOfFrame, the same bytes used to
        // split incoming frames.
        var data = _jsonBytesSerializer.Serialize(request, StartOfFrame, EndOfFrame);
		switch (data)
        {
            case None<byte[]> _:
				Logger.Info("Nothing to send");
                return;
			case Some<byte[]> some:
                Logger.Info("Sending {0} bytes via TCP to client {1}.", some.Value.Length, _tcpIpAsyncConnector.Destination);
                _tcpIpAsyncConnector.Write(some.Value);
				break;
			default:
				Logger.Debug("{0} is not supported", data?.GetType().FullName);
				break;
		}
	}

    public void Connect(IPAddress ipAddress, int port, byte startOfFrame, byte endOfFrame, string password)
    {
        // These values are stored before connecting, so frames that arrive as soon as the socket
        // opens are split with the right bytes. They stay set even if the connection check below
        // fails.
        StartOfFrame = startOfFrame;
        EndOfFrame = endOfFrame;
        Password = password;

        _tcpIpAsyncConnector.Connect(ipAddress, port);
        // Checks that the connection is open once the connector's Connect returns; if it is not,
        // the contract check rejects the call.
        ContractValidation.Validate(() => _tcpIpAsyncConnector.IsConnected, "Cannot connect to DirectConnect service");
        Logger.Info("Direct Connect has successfully connected via TCP to client at {0}", _tcpIpAsyncConnector.Destination);
    }

    public void Disconnect() => _tcpIpAsyncConnector.Close();
    
    private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
    private static readonly TimeSpan OPEN_TIMEOUT = TimeSpan.FromSeconds(5);
    private static readonly TimeSpan RECEIVE_TIMEOUT = TimeSpan.FromSeconds(1);

    private readonly TcpIpAsyncConnector _tcpIpAsyncConnector;
    private readonly IJsonBytesSerializer _jsonBytesSerializer;
    /// <summary>
    /// Holds bytes across reads until a complete frame is available. It lives as long as the
    /// communicator and is never cleared, including across reconnects.
    /// </summary>
    private readonly ConcurrentGatMessageBuffer _gatMessageBuffer = new();
}
