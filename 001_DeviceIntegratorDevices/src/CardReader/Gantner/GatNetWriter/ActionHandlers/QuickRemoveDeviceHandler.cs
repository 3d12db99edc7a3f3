/*
 * Sends a quick-remove-device request over the direct-connect JSON communicator and blocks the
 * caller until a matching reply arrives, the connection drops, or two minutes pass. Handle
 * subscribes to the communicator's response and disconnect events, sends the request, then waits
 * on a ManualResetEvent that either callback sets. The response callback stores the parsed reply
 * in a field that Handle reads after the wait.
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
public sealed class QuickRemoveDeviceHandler : IActionHandler<QuickRemoveDeviceRequest, QuickRemoveDeviceResponse>
{
    /// <summary>
    /// Starts unsignaled; either callback sets it, and Handle resets it after every call.
    /// </summary>
    private readonly ManualResetEvent _resetEvent = new(false);
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(2);

    private QuickRemoveDeviceResponse _response = null!;
    private readonly IDirectConnectJsonCommunicator _directConnect;
    private readonly IResponseParser _responseParser;

    public QuickRemoveDeviceHandler(IDirectConnectJsonCommunicator directConnect, IResponseParser responseParser)
    {
        _directConnect = directConnect;
        _responseParser = responseParser;
    }

    public QuickRemoveDeviceResponse Handle(QuickRemoveDeviceRequest request)
    {
        try
        {
            // Clears any reply left from an earlier call, so a wake-up caused only by a disconnect
            // cannot return a stale response.
            _response = null!;
            // Subscribing before Send means a reply that arrives at once is still caught.
            _directConnect.OnResponseReceive += DirectConnect_OnResponseReceive;
            _directConnect.OnDisconnected += DirectConnect_OnDisconnected;
            Logger.Info("Send QuickRemoveDeviceRequest request");
            _directConnect.Send(request);
            if (!_resetEvent.WaitOne(Timeout))
            {
                Logger.Error("Failed to handle the request, timeout occurred.");
                throw new TimeoutException("The device failed to respond in the given time slot.");
            }
            // After a disconnect the event is set but no reply was stored, so this check sees null
            // and the call fails here instead of returning null.
            ContractValidation.Validate(() => _response is not null, "An error occurred during QuickRemoveDevice");
            return _response;

        }
        finally
        {
            _directConnect.OnResponseReceive -= DirectConnect_OnResponseReceive;
            _directConnect.OnDisconnected -= DirectConnect_OnDisconnected;
            // Without this reset, the still-set event would make the next call's wait return
            // immediately.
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
            // Other replies travel over the same communicator, so anything not parsed as this
            // response type is skipped and the wait continues.
            if (_responseParser.Parse(message) is not QuickRemoveDeviceResponse response)
            {
                Logger.Debug("This message is not expected, skipping. {0}", message);
                return;
            }
            Logger.Info("QuickRemoveDeviceResponse message received: {0}", message);
            _response = response;
            _resetEvent.Set();
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Exception occurred on handling response received from {0} {1}", sender?.Target, message);
        }
    }
}
