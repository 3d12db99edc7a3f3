/*
 * Classifies a Gantner command by its sender and by its role as request, response or notification.
 */
namespace DeviceIntegrator.Devices.Protocols.Gantner.Enums;

public enum CommandType
{
    ServerRequest,
    ServerResponse,
    ServerNotification,
    ClientRequest,
    ClientResponse,
    /// <summary>Sent by either side.</summary>
    Both
}
