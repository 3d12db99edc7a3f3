/*
 * Immutable pair of send and receive timeouts in milliseconds, which TcpCommunicationHandler
 * applies to a newly created client.
 */
namespace DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp
{
  public class TcpConnectionTimeouts
  {
    public int SendTimeout { get; }
    public int ReceiveTimeout { get; }

    public TcpConnectionTimeouts(int sendTimeout, int receiveTimeout)
    {
      SendTimeout = sendTimeout;
      ReceiveTimeout = receiveTimeout;
    }
  }
}
