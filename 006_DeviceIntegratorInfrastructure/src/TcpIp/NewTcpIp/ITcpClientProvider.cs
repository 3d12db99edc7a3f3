namespace DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp
{
    /// <summary>
    /// Current gives the client in use. CloseCurrent closes it, and CurrentCanBeClosed reports
    /// whether that is allowed.
    /// </summary>
    public interface ITcpClientProvider
    {
        bool IsCurrentConnected { get; }

        ITcpClient Current(bool keepAlive = false);

        ITcpClient Current(int sendTimeout, int receiveTimeout, bool keepAlive = false);

        bool CurrentCanBeClosed();

        void CloseCurrent();
    }
}
