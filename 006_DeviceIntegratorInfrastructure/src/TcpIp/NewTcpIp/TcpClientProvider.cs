/*
 * Holds at most one ITcpClient at a time, resolved from the StructureMap container on first use
 * and returned again until CloseCurrent discards it. Timeouts and the keep-alive option are
 * applied only when a client is created, so calls that find a cached client ignore those
 * arguments. The handlers and the connection monitor reach the same client by sharing one
 * provider.
 */
using System.Net.Sockets;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using StructureMap;

namespace DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp
{
  [Dependency(LifetimeScope = LifetimeScope.AlwaysUnique)]
  public class TcpClientProvider : ITcpClientProvider
  {
    private readonly IContainer _container;
    private ITcpClient _client;

    public TcpClientProvider(IContainer container)
    {
      _container = container;
    }

    public ITcpClient Current(bool keepAlive = false)
    {
      // A cached client is returned as is, even when disconnected; CloseCurrent must be called to
      // get a new one.
      if (_client != null)
      {
        return _client;
      }

      _client = _container.GetInstance<ITcpClient>();
      if (keepAlive)
      {
        _client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
      }

      return _client;
    }

    public ITcpClient Current(int sendTimeout, int receiveTimeout, bool keepAlive = false)
    {
      if (_client != null)
      {
        return _client;
      }

      _client = _container.GetInstance<ITcpClient>();
      _client.SendTimeout = sendTimeout;
      _client.ReceiveTimeout = receiveTimeout;
      if (keepAlive)
      {
        _client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
      }

      return _client;
    }

    public bool CurrentCanBeClosed()
    {
      return _client != null;
    }

    public void CloseCurrent()
    {
      // Clearing the field makes the next Current call resolve and configure a new client.
      _client?.Close();
      _client = null;
    }

    /// <summary>
    /// False when no client exists, so it can be read before the first Current call.
    /// </summary>
    public bool IsCurrentConnected => _client is { Connected: true };
  }
}
