namespace DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp
{
    /// <summary>
    /// Has no members; it serves only as a type to depend on.
    /// </summary>
    public interface ITcpCommunicationHandlerWithMonitor
    {
    }
}
