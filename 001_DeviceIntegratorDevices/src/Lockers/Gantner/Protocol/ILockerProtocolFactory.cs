/*
 * Factory that returns the TCP/IP locker protocol rather than the plain ILockerProtocol.
 */
namespace DeviceIntegrator.Devices.Lockers.Gantner.Protocol;
public interface ILockerProtocolFactory
{
    ITcpIpLockerProtocol Create();
}
