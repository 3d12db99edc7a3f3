/*
 * Response part holding a settable authentication string.
 */
namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response;

public interface IAuthenticationResponseA
{
    string AuthenticationString { get; set; }
}
