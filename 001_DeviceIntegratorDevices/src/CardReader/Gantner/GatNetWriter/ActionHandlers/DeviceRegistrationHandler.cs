/*
 * Sends a quick-init card writer request over the shared DirectConnect communicator and blocks the
 * calling thread until a matching response arrives, the connection drops, or two minutes pass.
 * Handle subscribes to the communicator's response and disconnect events, sends, then waits on a
 * manual-reset event that either callback can set. The response callback stores the parsed reply
 * in a field, and Handle returns that field. Because the response field and the event belong to
 * the instance rather than to a call, calls on one instance share them.
 */
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Communicator;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.MessageParsers.Responses;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;
using System;
using System.Threading;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.ActionHandlers;

/// <summary>
///     This class handles the registration of the device.
/// </summary>
[Dependency]
public class DeviceRegistrationHandler : IActionHandler<DirectConnectQuickInitCardWriterDeviceRequest, DirectConnectQuickInitCardWriterDeviceResponse>
{
    private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Upper bound for the wait in Handle; when it passes with no signal, Handle throws
    /// TimeoutException.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(2);
    /// <summary>
    /// Starts unsignalled and is set by either callback. Handle resets it in finally, so a signal
    /// from one call cannot end the next call's wait early.
    /// </summary>
    private readonly ManualResetEvent _resetEvent = new(false);
    /// <summary>
    /// Written by the response callback on the communicator's receive path and read by Handle after
    /// the wait; null means no matching reply arrived.
    /// </summary>
    private DirectConnectQuickInitCardWriterDeviceResponse _response;
    private readonly IDirectConnectJsonCommunicator _directConnect;
    private readonly IResponseParser _responseParser;

    /// <summary>
    ///     Initializes the new instance of the <see cref="DeviceRegistrationHandler" />.
    /// </summary>
    public DeviceRegistrationHandler(IDirectConnectJsonCommunicator directConnect, IResponseParser responseParser)
    {
        _directConnect = directConnect;
        _responseParser = responseParser;
    }

    /// <summary>
    ///     This method handles the actions.
    /// </summary>
    public DirectConnectQuickInitCardWriterDeviceResponse Handle(
        DirectConnectQuickInitCardWriterDeviceRequest request)
    {
        try
        {
            // Cleared before subscribing so that, if this call is ended by a disconnect, a reply
            // left over from an earlier call is not returned.
            _response = null;
            // Subscribing before Send matters: a reply that arrived between sending and
            // subscribing would be missed, and the call would then time out.
            _directConnect.OnResponseReceive += DirectConnect_OnResponseReceive;
            _directConnect.OnDisconnected += DirectConnect_OnDisconnected;

            Logger.Info("Handling DirectConnectQuickInitCardWriter request {0}", request.Dump());
            
            _directConnect.Send(request);

            // Wait for signal from notification response
            if (!_resetEvent.WaitOne(Timeout))
            {
                Logger.Error("Failed to handle the request, timeout occurred.");
                throw new TimeoutException("The device failed to respond in the given time slot.");
            }
            
            // A disconnect also sets the event but leaves _response null, so this check turns a
            // dropped connection into a failure instead of returning null.
            ContractValidation.Validate(() => _response != null, "An error occurred during DirectConnectQuickInitCardWriterDevice");
            
            return _response;
        }
        catch (Exception ex)
        {
            // Logs and rethrows the same exception, so timeouts and validation failures still
            // reach the caller.
            Logger.Error(ex, "Failed to hande DirectConnectQuickInitCardWriterDeviceRequest");
            throw;
        }
        finally
        {
            // Detaching here stops later replies on the shared communicator from overwriting
            // _response or setting the event after this call has returned.
            _directConnect.OnResponseReceive -= DirectConnect_OnResponseReceive;
            _directConnect.OnDisconnected -= DirectConnect_OnDisconnected;
            _resetEvent.Reset();
        }
    }

    private void DirectConnect_OnDisconnected(DirectConnectJsonCommunicator sender)
    {
        try
        {
            Logger.Error("Device Integrator disconnected from {0}", sender?.Target);
            // Wakes Handle at once instead of letting it wait out the full timeout on a dead
            // connection.
            _resetEvent.Set();
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to handle disconnect");
        }
    }

    private void DirectConnect_OnResponseReceive(DirectConnectJsonCommunicator sender, string message)
    {
        using (var context = Quaratro.Common.Logs.LoggingManager.SetActionScope($"DataReceived::{sender?.Target}"))
        {
            try
            {
                // Every response on the communicator reaches this callback. Any reply that does
                // not parse to the quick-init response type is ignored, and the wait goes on.
                if (_responseParser.Parse(message) is not DirectConnectQuickInitCardWriterDeviceResponse response)
                {
                    Logger.Debug("This message is not expected, skipping. {0}", message);
                    return;
                }

                Logger.Info("DirectConnectQuickInitCardWriterDeviceResponse message received: {0}", message);

                _response = response;
                // The response is stored before Set, so Handle sees it as soon as WaitOne returns.
                _resetEvent.Set();
            }
            catch (Exception ex)
            {
                // Exceptions are caught here because this runs inside the communicator's receive
                // path. The event is not signalled, so Handle then ends by timeout.
                Logger.Error(ex, "Failed to handle response received from {0} {1}", sender?.Target, message);
            }
        }
    }
}
