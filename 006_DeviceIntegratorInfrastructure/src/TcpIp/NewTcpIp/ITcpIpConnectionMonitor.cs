using System;
using System.Net;

namespace DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp
{
    public interface ITcpIpConnectionMonitor
    {
        void StartMonitoring(ITcpClientProvider client, IPEndPoint endPoint);

        /// <summary>
        /// This overload lets the caller add its own action to the monitoring.
        /// </summary>
        void StartMonitoring(ITcpClientProvider client, IPEndPoint endPoint, Action additionalLogic);

        void StopMonitoring();
    }
}
