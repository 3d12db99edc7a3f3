using System;
using System.Net;

namespace DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp
{
    public interface ITcpIpListener
    {
        /// <summary>
        /// Received data is raised through DataReceived until StopListen is called.
        /// </summary>
        event EventHandler<SocketReceivedDataArgs> DataReceived;

        void ConnectAndStartListen(ITcpClientProvider tcpClientProvider, IPEndPoint endPoint);

        void StopListen();
    }
}
