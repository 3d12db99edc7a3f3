/*
 * Reads locker information through the direct-connect JSON communicator as a blocking request and
 * reply. Handle attaches handlers for replies and disconnects, sends the request and waits up to
 * two minutes on a reset event. A reply that parses as a ReadLockerInfoResponse is stored and
 * wakes the caller. A disconnect also wakes the caller, but leaves the stored reply null.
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
public class ReadLockerInfoHandler : IActionHandler<ReadLockerInfoRequest, ReadLockerInfoResponse>
{
    private readonly ManualResetEvent _resetEvent = new(false);
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(2);

    /// <summary>
    /// Written on the communicator's callback and read by Handle after the wait returns.
    /// </summary>
    private ReadLockerInfoResponse _response = null!;
    private readonly IDirectConnectJsonCommunicator _directConnect;
    private readonly IResponseParser _responseParser;

    public ReadLockerInfoHandler(IDirectConnectJsonCommunicator directConnect, IResponseParser responseParser)
    {
        _directConnect = directConnect;
        _responseParser = responseParser;
    }

    public ReadLockerInfoResponse Handle(ReadLockerInfoRequest request)
    {
        try
        {
            // Reset to null so that only a reply received during this call can pass the check
            // below.
            _response = null!;
            _directConnect.OnResponseReceive += DirectConnect_OnResponseReceive;
            _directConnect.OnDisconnected += DirectConnect_OnDisconnected;
            Logger.Info("Send ReadLockerInfoRequest request");
            _directConnect.Send(request);
            // A two-minute wait with no reply and no disconnect ends in a TimeoutException.
            if (!_resetEvent.WaitOne(Timeout))
            {
                Logger.Error("Failed to handle the request, timeout occurred.");
                throw new TimeoutException("The device failed to respond in the given time slot.");
            }
            ContractValidation.Validate(() => _response is not null, "An error occurred during WriteLockerInfo");
            return _response;

        }
        finally
        {
            // Detaching in finally runs on success, timeout and validation failure alike, so no
            // handler stays attached to the shared communicator between calls.
            _directConnect.OnResponseReceive -= DirectConnect_OnResponseReceive;
            _directConnect.OnDisconnected -= DirectConnect_OnDisconnected;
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
            // Messages meant for other requests parse to different types or to null; they are
            // logged at debug level and ignored.
            if (_responseParser.Parse(message) is not ReadLockerInfoResponse response)
            {
                Logger.Debug("This message is not expected, skipping. {0}", message);
                return;
            }
            Logger.Info("ReadLockerInfoResponse message received: {0}", message);
            _response = response;
            _resetEvent.Set();
        }
        catch (Exception ex)
        {
            // A parse exception is logged and swallowed; the event stays unset, so Handle keeps
            // waiting for another message, a disconnect or the timeout.
            Logger.Error(ex, "Exception occurred on handling response received from {0} {1}", sender?.Target, message);
        }
    }
}
