using System.Net.Sockets;

namespace DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp
{
    public interface INetworkStreamWriter
    {
        /// <summary>
        /// Writes data to the stream, which is passed in on every call.
        /// </summary>
        void Write(byte[] data, NetworkStream stream);
    }
}
