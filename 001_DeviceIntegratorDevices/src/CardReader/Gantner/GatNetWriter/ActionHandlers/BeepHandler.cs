using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Communicator;
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Requests;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

// ReSharper disable VirtualMemberCallInConstructor

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.ActionHandlers;

/// <summary>
///     This class handles all the actions.
/// </summary>
[Dependency]
public sealed class BeepHandler : IActionHandler<SetBeepOnRequest>
{
    private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IDirectConnectJsonCommunicator _directConnect;

    /// <summary>
    ///     Initializes the new instance of the <see cref="BeepHandler" />.
    /// </summary>
    public BeepHandler(IDirectConnectJsonCommunicator directConnect)
    {
        _directConnect = directConnect;
    }

    /// <summary>
    ///     This method handles the actions.
    /// </summary>
    public void Handle(SetBeepOnRequest request)
    {
        try
        {
            // The disconnect handler is attached only while sending, so a drop during Send gets
            // logged. The finally block detaches it again, so repeated calls never stack
            // subscriptions on the shared communicator.
            _directConnect.OnDisconnected += DirectConnect_OnDisconnected;

            Logger.Info("Send beep request");
            // No reply is awaited. The method returns as soon as Send returns.
            _directConnect.Send(request);
        }
        finally
        {
            _directConnect.OnDisconnected -= DirectConnect_OnDisconnected;
        }
    }

    private void DirectConnect_OnDisconnected(DirectConnectJsonCommunicator sender)
    {
        Logger.Error("Device Integrator disconnected from {0}", sender?.Target);
    }
}
