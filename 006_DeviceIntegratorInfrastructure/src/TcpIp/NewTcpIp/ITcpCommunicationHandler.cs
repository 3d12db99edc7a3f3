namespace DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp
{
    public interface ITcpCommunicationHandler
    {
        /// <summary>
        /// Connect first; each SendRequestAndGetResponse call then returns its response bytes.
        /// </summary>
        bool Connect(string ip, int port);

        bool Connect(string ip, int port, TcpConnectionTimeouts timeouts);

        void Disconnect();

        byte[] SendRequestAndGetResponse(byte[] request);
    }
}
