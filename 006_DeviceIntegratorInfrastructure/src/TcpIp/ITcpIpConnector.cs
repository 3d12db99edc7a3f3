using System.Net;
using System.Net.Sockets;

namespace DeviceIntegrator.Infrastructure.TcpIp
{
    public interface ITcpIpConnector
    {
        bool IsConnected { get; }

        /// <summary>
        /// Connect reports success as a bool. GetStream gives the stream of the open connection.
        /// </summary>
        bool Connect(IPAddress ipAddress, int port);

        void Close();

        NetworkStream GetStream();
    }
}
