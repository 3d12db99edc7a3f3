/*
 * Runs request/response exchanges over a TCP connection that ITcpIpConnectionMonitor keeps up in
 * the background. Connect only records the endpoint and starts the monitor with this handler's
 * client provider. The monitor's task then connects and reconnects that provider's client and can
 * run an extra action while it is connected. The send and receive methods take the provider's
 * current client under _monitorObject and pass its stream to the writer and reader. Disconnect
 * stops the monitor before closing the client.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp
{
  [Dependency(LifetimeScope = LifetimeScope.AlwaysUnique)]
  public sealed class TcpCommunicationHandlerWithMonitor : ITcpCommunicationHandlerWithMonitor
  {
    private readonly object _monitorObject = new object();

    private readonly INetworkStreamReader _networkStreamReader;
    private readonly INetworkStreamWriter _networkStreamWriter;
    private readonly ITcpIpConnectionMonitor _monitor;
    private readonly ITcpCommunicationHandlerWithMonitorSettings _settings;
    private readonly ITcpClientProvider _tcpClientProvider;
    private IPEndPoint _ipEndPoint;

    public TcpCommunicationHandlerWithMonitor(INetworkStreamReader networkStreamReader,
                                              INetworkStreamWriter networkStreamWriter,
                                              ITcpClientProvider tcpClientProvider,
                                              ITcpIpConnectionMonitor monitor,
                                              ITcpCommunicationHandlerWithMonitorSettings settings)
    {
      _networkStreamReader = networkStreamReader;
      _networkStreamWriter = networkStreamWriter;
      _monitor = monitor;
      _settings = settings;
      _tcpClientProvider = tcpClientProvider;
    }

    #region ITcpConnectionParameters members

    /// <summary>
    /// Address and port of the endpoint last parsed by Connect; null before that, so reading it
    /// earlier throws.
    /// </summary>
    public string IpAddress => _ipEndPoint.ToString();

    #endregion

    #region ITcpConnector members

    public bool Connected => _tcpClientProvider.IsCurrentConnected;

    public bool Connect(string ip, int port)
    {
      lock (_monitorObject)
      {
        try
        {
          _ipEndPoint = new IPEndPoint(IPAddress.Parse(ip), port);
          // The monitor connects on its own task, so this call can return before the first
          // connection attempt has finished.
          _monitor.StartMonitoring(_tcpClientProvider, _ipEndPoint);
          // Reflects the provider at this moment and can be false even though the monitor connects
          // shortly after. A client still connected from an earlier call stays in use, even if it
          // points to another endpoint, until it drops.
          return _tcpClientProvider.IsCurrentConnected;
        }
        catch (Exception e)
        {
          Logger.Error(e, "An error occurred during connection to {0}:{1}", ip, port);
          return false;
        }
      }
    }

    /// <summary>
    /// The timeouts argument is ignored.
    /// </summary>
    public bool Connect(string ip, int port, TcpConnectionTimeouts timeouts)
    {
      lock (_monitorObject)
      {
        try
        {
          _ipEndPoint = new IPEndPoint(IPAddress.Parse(ip), port);
          _monitor.StartMonitoring(_tcpClientProvider, _ipEndPoint);
          return _tcpClientProvider.IsCurrentConnected;
        }
        catch (Exception e)
        {
          Logger.Error(e, "An error occurred during connection to {0}:{1}", ip, port);
          return false;
        }
      }
    }

    public bool Connect(string ip, int port, Action additionalLogic)
    {
      lock (_monitorObject)
      {
        try
        {
          _ipEndPoint = new IPEndPoint(IPAddress.Parse(ip), port);
          // The monitor calls this action on each five-second check while the client is connected;
          // exceptions it throws are logged there and do not stop monitoring.
          _monitor.StartMonitoring(_tcpClientProvider, _ipEndPoint, additionalLogic);
          return _tcpClientProvider.IsCurrentConnected;
        }
        catch (Exception e)
        {
          Logger.Error(e, "An error occurred during connection to {0}:{1}", ip, port);
          return false;
        }
      }
    }

    /// <summary>
    /// As in the three-argument overload, timeouts is not read; only the endpoint and the action
    /// reach the monitor.
    /// </summary>
    public bool Connect(string ip, int port, TcpConnectionTimeouts timeouts, Action additionalLogic)
    {
      lock (_monitorObject)
      {
        try
        {
          _ipEndPoint = new IPEndPoint(IPAddress.Parse(ip), port);
          _monitor.StartMonitoring(_tcpClientProvider, _ipEndPoint, additionalLogic);
          return _tcpClientProvider.IsCurrentConnected;
        }
        catch (Exception e)
        {
          Logger.Error(e, "An error occurred during connection to {0}:{1}", ip, port);
          return false;
        }
      }
    }

    public void Disconnect()
    {
      lock (_monitorObject)
      {
        Logger.Info("Close connection to: {0}", _ipEndPoint);
        // StopMonitoring only clears the monitor's flag, so its loop exits after its current wait
        // of up to five seconds; the client is closed here right away.
        _monitor.StopMonitoring();
        if (_tcpClientProvider.CurrentCanBeClosed())
        {
          _tcpClientProvider.CloseCurrent();
        }
      }
    }

    #endregion

    #region ITcpCommunicator members

    public void SendRequest(byte[] request)
    {
      lock (_monitorObject)
      {
        // Current() returns the client the monitor connected; if none is cached, it creates an
        // unconnected one and GetStream then throws.
        var tcpClient = _tcpClientProvider.Current();

        var networkStream = tcpClient.GetStream();
        {
          _networkStreamWriter.Write(request, networkStream);
        }
      }
    }

    public byte[] GetResponse()
    {
      lock (_monitorObject)
      {
        // Current() applies no receive timeout, so unless one was set elsewhere, the read waits
        // until bytes arrive or the peer closes.
        var tcpClient = _tcpClientProvider.Current();
        var networkStream = tcpClient.GetStream();
        {
          return _networkStreamReader.Read(networkStream);
        }
      }
    }

    public byte[] SendRequestAndGetResponse(byte[] request)
    {
      lock (_monitorObject)
      {
        var tcpClient = _tcpClientProvider.Current();

        var networkStream = tcpClient.GetStream();
        {
          _networkStreamWriter.Write(request, networkStream);
          // Waits in 20 ms steps until data arrives, the stream becomes unreadable or the peer
          // closes the connection (the socket then polls readable with nothing available, and
          // Read returns no bytes).
          while (!networkStream.DataAvailable && networkStream.CanRead && !networkStream.Socket.Poll(0, SelectMode.SelectRead))
          {
            Thread.Sleep(20);
          }

          // If the peer closed, Read returns an empty array.
          return _networkStreamReader.Read(networkStream);
        }
      }
    }

    #endregion

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
  }
}
