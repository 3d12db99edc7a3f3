/*
 * Declares the Gantner session: it sends the login and initialization commands, sends single
 * commands, and raises events for incoming notifications, incoming commands and the login result.
 */
using DeviceIntegrator.Devices.Protocols.Gantner.Commands;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Controllers;

public interface ICommunicationController : IGantnerController
{
    void SendLoginRequest();
    
    void SendInitializationCommands();

    void Send(CommandBase command);

    event Action<CommandBase> NotificationReceived;

    event Action<CommandBase> CommandReceived;

    event Action<bool> LoginCompleted;
}
