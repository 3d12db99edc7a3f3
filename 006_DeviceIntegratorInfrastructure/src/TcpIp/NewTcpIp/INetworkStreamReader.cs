using System.Net.Sockets;

namespace DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp
{
    public interface INetworkStreamReader
    {
        /// <summary>
        /// Reads from the given stream and returns the bytes received.
        /// </summary>
        byte[] Read(NetworkStream stream);
    }
}
