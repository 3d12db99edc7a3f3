namespace DeviceIntegrator.Devices.TransactionTerminal
{
    /// <summary>
    /// A TCP/IP terminal connection kept up by a background monitor that reconnects when it drops.
    /// </summary>
    public interface ITcpIpConnectionProviderWithMonitor : ITcpIpConnectionProvider
    {
    }
}
