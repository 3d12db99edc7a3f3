using System;

namespace DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp
{
    public interface ITcpCommunicatorWithListener
    {
        /// <summary>
        /// Responses arrive through DataReceived; SendRequest itself returns nothing.
        /// </summary>
        event EventHandler<SocketReceivedDataArgs> DataReceived;

        bool Connected { get; }

        bool Connect(string ip, int port);

        void Disconnect();

        void SendRequest(byte[] request);
    }
}
