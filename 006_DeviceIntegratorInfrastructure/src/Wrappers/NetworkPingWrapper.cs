using System.Net;
using System.Net.NetworkInformation;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Infrastructure.Wrappers
{
    [Dependency]
    public sealed class NetworkPingWrapper : INetworkPing
    {
        /// <summary>
        /// Expects a literal IP address; a host name makes IPAddress.Parse throw. Any status other
        /// than Success, including a timeout, gives false.
        /// </summary>
        public bool Ping(string ip)
        {
            using var ping = new Ping();
            PingReply response = ping.Send(IPAddress.Parse(ip));
            ContractValidation.IsNotNull(response, "Ping response should not be null");
            return response.Status == IPStatus.Success;
        }
    }
}
