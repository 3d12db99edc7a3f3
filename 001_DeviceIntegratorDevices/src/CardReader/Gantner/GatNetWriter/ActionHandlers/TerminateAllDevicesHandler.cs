/*
 * Asks the device over the direct-connect JSON communicator to terminate all devices, and turns
 * the asynchronous reply into a blocking call. Handle hooks the reply and disconnect events,
 * sends, and waits for a reset event that the callbacks share with it. The reply callback saves
 * the parsed response before setting the event, so Handle reads the saved response once the wait
 * ends.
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
public sealed class TerminateAllDevicesHandler : IActionHandler<TerminateAllDevicesRequest, TerminateAllDevicesResponse>
{
    /// <summary>
    /// Manual-reset, so once set it stays set until the finally block below clears it.
    /// </summary>
    private readonly ManualResetEvent _resetEvent = new(false);
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(2);

    private TerminateAllDevicesResponse _response = null!;
    private readonly IDirectConnectJsonCommunicator _directConnect;
    private readonly IResponseParser _responseParser;

    public TerminateAllDevicesHandler(IDirectConnectJsonCommunicator directConnect, IResponseParser responseParser)
    {
        _directConnect = directConnect;
        _responseParser = responseParser;
    }

    public TerminateAllDevicesResponse Handle(TerminateAllDevicesRequest request)
    {
        try
        {
            // Discards a response from a previous call before listening again.
            _response = null!;
            _directConnect.OnResponseReceive += DirectConnect_OnResponseReceive;
            _directConnect.OnDisconnected += DirectConnect_OnDisconnected;
            Logger.Info("Send TerminateAllDevicesRequest request");
            _directConnect.Send(request);
            // Returns true when either callback sets the event; false after two minutes with
            // neither.
            if (!_resetEvent.WaitOne(Timeout))
            {
                Logger.Error("Failed to handle the request, timeout occurred.");
                throw new TimeoutException("The device failed to respond in the given time slot.");
            }
            // True only when a TerminateAllDevicesResponse was stored; a disconnect wake-up leaves
            // null and fails here.
            ContractValidation.Validate(() => _response is not null, "An error occurred during TerminateAllDevices");
            return _response;

        }
        finally
        {
            _directConnect.OnResponseReceive -= DirectConnect_OnResponseReceive;
            _directConnect.OnDisconnected -= DirectConnect_OnDisconnected;
            // Clearing the event here keeps a signal from this call from ending the next call's
            // wait early.
            _resetEvent.Reset();
        }
    }

    private void DirectConnect_OnDisconnected(DirectConnectJsonCommunicator? sender)
    {
        try
        {
            Logger.Error("Device Integrator disconnected from {0}", sender?.Target);
            // Wakes Handle at once instead of letting it wait out the full two minutes after the
            // link is lost.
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
            // For example, a reply meant for another request parses to a different type, is logged
            // as unexpected, and leaves the event unset.
            if (_responseParser.Parse(message) is not TerminateAllDevicesResponse response)
            {
                Logger.Debug("This message is not expected, skipping. {0}", message);
                return;
            }
            Logger.Info("TerminateAllDevicesResponse message received: {0}", message);
            _response = response;
            _resetEvent.Set();
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Exception occurred on handling response received from {0} {1}", sender?.Target, message);
        }
    }
}
