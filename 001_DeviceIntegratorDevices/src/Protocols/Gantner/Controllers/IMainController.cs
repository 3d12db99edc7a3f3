/*
 * Groups the command, communication and JSON interface controllers behind one Gantner entry point.
 */
namespace DeviceIntegrator.Devices.Protocols.Gantner.Controllers;

public interface IMainController : IGantnerController
{
    ICommandController CommandController { get; }
        
    ICommunicationController CommunicationController { get;  }

    IJsonInterfaceController JsonInterfaceController { get;  }
}
