namespace DeviceIntegrator.Infrastructure.Wrappers
{
    public interface INetworkPing
    {
        /// <summary>
        /// Returns whether the host at ip answers a ping.
        /// </summary>
        bool Ping(string ip);
    }
}
