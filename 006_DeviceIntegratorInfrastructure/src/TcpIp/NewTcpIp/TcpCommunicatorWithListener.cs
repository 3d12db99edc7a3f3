/*
 * Keeps a keep-alive TCP connection for sending and forwards everything an ITcpIpListener receives
 * as this object's DataReceived event. Connect connects the provider's client, subscribes to the
 * listener and hands it the same provider and endpoint. SendRequest writes through that client's
 * stream, and replies arrive only through the event, never as return values. Disconnect
 * unsubscribes, stops the listener and closes the client.
 */
using System;
using System.Net;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp
{
  [Dependency(LifetimeScope = LifetimeScope.AlwaysUnique)]
  public sealed class TcpCommunicatorWithListener : ITcpCommunicatorWithListener
  {
    private readonly object _monitorObject = new object();
    private IPEndPoint _ipEndPoint;
    private readonly ITcpClientProvider _tcpClientProvider;
    private readonly INetworkStreamWriter _networkStreamWriter;
    private readonly ITcpIpListener _tcpIpListener;

    /// <summary>
    /// Raised with this object as sender and the listener's own event data, on whatever thread the
    /// listener raises it.
    /// </summary>
    public event EventHandler<SocketReceivedDataArgs> DataReceived;

    public string IpAddress { get; private set; }
    public int Port { get; private set; }
    /// <summary>
    /// Set from the provider by Connect. A Connect that throws leaves the earlier value, and a
    /// connection the peer drops is not reflected here.
    /// </summary>
    public bool Connected { get; private set; }

    public TcpCommunicatorWithListener(ITcpClientProvider tcpClientProvider,
                                       INetworkStreamWriter networkStreamWriter,
                                       ITcpIpListener tcpIpListener)
    {
      _tcpClientProvider = tcpClientProvider;
      _networkStreamWriter = networkStreamWriter;
      _tcpIpListener = tcpIpListener;
    }

    #region ITcpConnector members
    public bool Connect(string ip, int port)
    {
      lock (_monitorObject)
      {
        try
        {
          // Stored before parsing, so they keep the new values even when the address is rejected.
          IpAddress = ip;
          Port = port;
          _ipEndPoint = new IPEndPoint(IPAddress.Parse(IpAddress), Port);
          Logger.Info($"{nameof(TcpCommunicatorWithListener)}.{nameof(Connect)}:: Try to connect to {_ipEndPoint}");
          // Keep-alive is applied only if no client is cached; an existing client is reused as it
          // is.
          _tcpClientProvider.Current(true).Connect(_ipEndPoint);

          // Any earlier subscription is removed first so that each message is raised only once.
          _tcpIpListener.DataReceived -= On_ListenerDataReceived;
          _tcpIpListener.DataReceived += On_ListenerDataReceived;
          _tcpIpListener.ConnectAndStartListen(_tcpClientProvider, _ipEndPoint);

          // Connected is reset by Disconnect.
          Connected = _tcpClientProvider.IsCurrentConnected;
          return _tcpClientProvider.IsCurrentConnected;
        }
        catch (Exception e)
        {
          // Any error, including a bad address or port, is logged and reported as false. A
          // subscription made before the failure stays until the next Connect or Disconnect.
          Logger.Error(e, $"{nameof(TcpCommunicatorWithListener)}.{nameof(Connect)}:: An error occurred during connection to {_ipEndPoint}.");
          return false;
        }
      }
    }

    public void Disconnect()
    {
      lock (_monitorObject)
      {
        Logger.Info($"{nameof(TcpCommunicatorWithListener)}.{nameof(Disconnect)}:: Close connection to: {_ipEndPoint}");
        _tcpIpListener.DataReceived -= On_ListenerDataReceived;
        _tcpIpListener.StopListen();
        Connected = false;

        if (_tcpClientProvider.CurrentCanBeClosed())
        {
          _tcpClientProvider.CloseCurrent();
        }
      }
    }

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    #endregion

    #region ITcpCommunicator members
    private void On_ListenerDataReceived(object sender, SocketReceivedDataArgs e)
    {
      // Runs without the lock, so a message can be forwarded while Connect, Disconnect or
      // SendRequest holds it.
      DataReceived?.Invoke(this, e);
    }

    public void SendRequest(byte[] request)
    {
      lock (_monitorObject)
      {
        try
        {
          // Errors, such as a client that is not connected, are logged and swallowed, so the
          // caller gets no sign that the request was not sent.
          _networkStreamWriter.Write(request, _tcpClientProvider.Current(true).GetStream());
        }
        catch (Exception ex)
        {
          Logger.Error(ex, $"{nameof(TcpCommunicatorWithListener)}.{nameof(SendRequest)}:: Send request has thrown an exception.");
        }
      }
    }

    #endregion
  }
}
