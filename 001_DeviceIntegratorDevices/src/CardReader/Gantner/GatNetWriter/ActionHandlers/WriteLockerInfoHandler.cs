/*
 * Writes locker information by sending a WriteLockerInfoRequest through the direct-connect JSON
 * communicator and blocking until the device replies. Handle attaches reply and disconnect
 * callbacks before sending, then waits up to two minutes on a reset event. The reply callback
 * keeps only a WriteLockerInfoResponse, storing it before it sets the event. After the wait,
 * Handle returns that response, or fails when a disconnect woke it with nothing stored.
 */
using System;
using System.Threading;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Communicator;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.MessageParsers.Responses;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.ActionHandlers;

[Dependency]
public sealed class WriteLockerInfoHandler : IActionHandler<WriteLockerInfoRequest, WriteLockerInfoResponse>
{
    private readonly ManualResetEvent _resetEvent = new(false);
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(2);

    /// <summary>
    /// Holds the reply for the current call; null until a matching message is parsed.
    /// </summary>
    private WriteLockerInfoResponse _response = null!;
    private readonly IDirectConnectJsonCommunicator _directConnect;
    private readonly IResponseParser _responseParser;

    public WriteLockerInfoHandler(IDirectConnectJsonCommunicator directConnect, IResponseParser responseParser)
    {
        _directConnect = directConnect;
        _responseParser = responseParser;
    }

    public WriteLockerInfoResponse Handle(WriteLockerInfoRequest request)
    {
        try
        {
            _response = null!;
            _directConnect.OnResponseReceive += DirectConnect_OnResponseReceive;
            // Attached before Send, so a disconnect during the send still wakes the wait.
            _directConnect.OnDisconnected += DirectConnect_OnDisconnected;
            Logger.Info("Send WriteLockerInfoRequest request");
            _directConnect.Send(request);
            if (!_resetEvent.WaitOne(Timeout))
            {
                Logger.Error("Failed to handle the request, timeout occurred.");
                throw new TimeoutException("The device failed to respond in the given time slot.");
            }
            // Fails when the wait ended through a disconnect, because no response was stored.
            ContractValidation.Validate(() => _response is not null, "An error occurred during WriteLockerInfo");
            return _response;

        }
        finally
        {
            _directConnect.OnResponseReceive -= DirectConnect_OnResponseReceive;
            _directConnect.OnDisconnected -= DirectConnect_OnDisconnected;
            // Leaves the event unsignaled for the next call, whatever way this call ended.
            _resetEvent.Reset();
        }
    }

    private void DirectConnect_OnDisconnected(DirectConnectJsonCommunicator? sender)
    {
        try
        {
            Logger.Error("Device Integrator disconnected from {0}", sender?.Target);
            _resetEvent.Set();
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to handle disconnect");
        }
    }

    private void DirectConnect_OnResponseReceive(DirectConnectJsonCommunicator? sender, string message)
    {
        using var _ = LoggingManager.SetActionScope($"DataReceived::{sender?.Target}");
        try
        {
            // A message that does not parse as a WriteLockerInfoResponse is skipped, so replies to
            // other requests cannot end this wait.
            if (_responseParser.Parse(message) is not WriteLockerInfoResponse response)
            {
                Logger.Debug("This message is not expected, skipping. {0}", message);
                return;
            }
            Logger.Info("WriteLockerInfoResponse message received: {0}", message);
            // Stored before the event is set, so Handle sees the response when its wait returns.
            _response = response;
            _resetEvent.Set();
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Exception occurred on handling response received from {0} {1}", sender?.Target, message);
        }
    }
}
