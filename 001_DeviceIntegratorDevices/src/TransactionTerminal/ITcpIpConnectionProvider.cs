/*
 * Extends the connection contract with connecting to an address, which yields a TcpIpConnector.
 */
using DeviceIntegrator.Infrastructure.TcpIp;

namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public interface ITcpIpConnectionProvider : IConnectionProvider
    {
        TcpIpConnector ConnectToTerminal(string address);
    }
}
