/*
 * Runs request/response exchanges over one TCP connection whose client is held by
 * ITcpClientProvider. Connect parses the endpoint, closes any previous client and connects a new
 * one with the given send and receive timeouts. SendRequest, GetResponse and
 * SendRequestAndGetResponse then reuse that client and pass its NetworkStream to the writer and
 * reader. These operations all lock _monitorObject, so calls from several threads on one handler
 * run one at a time.
 */
using System;
using System.Net;
using System.Threading;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

// ReSharper disable InconsistentlySynchronizedField
namespace DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp
{
  // ReSharper disable once InconsistentNaming
  [Dependency(LifetimeScope = LifetimeScope.AlwaysUnique)]
  public sealed class TcpCommunicationHandler : ITcpCommunicationHandler
  {
    private readonly object _monitorObject = new object();
    /// <summary>
    /// Milliseconds, as TcpClient's SendTimeout and ReceiveTimeout expect; the two-argument Connect
    /// uses them.
    /// </summary>
    private const int DEFAULT_SEND_TIMEOUT = 5000;
    private const int DEFAULT_RECEIVE_TIMEOUT = 5000;
    private readonly INetworkStreamReader _networkStreamReader;
    private readonly INetworkStreamWriter _networkStreamWriter;
    private readonly ITcpClientProvider _tcpClientProvider;
    private IPEndPoint _ipEndPoint;
    private TcpConnectionTimeouts _timeouts;

    public TcpCommunicationHandler(INetworkStreamReader networkStreamReader,
      INetworkStreamWriter networkStreamWriter,
      ITcpClientProvider tcpClientProvider)
    {
      _networkStreamReader = networkStreamReader;
      _networkStreamWriter = networkStreamWriter;
      _tcpClientProvider = tcpClientProvider;
    }

    #region ITcpConnectionParameters members

    /// <summary>
    /// Gives address and port; _ipEndPoint is null until Connect has parsed an endpoint, so reading
    /// this earlier throws.
    /// </summary>
    public string IpAddress => _ipEndPoint.ToString();

    #endregion

    #region ITcpConnector members

    public bool Connected => _tcpClientProvider.IsCurrentConnected;

    public bool Connect(string ip, int port)
    {
      var timeouts = new TcpConnectionTimeouts(DEFAULT_SEND_TIMEOUT, DEFAULT_RECEIVE_TIMEOUT);
      return Connect(ip, port, timeouts);
    }

    public bool Connect(string ip, int port, TcpConnectionTimeouts timeouts)
    {
      lock (_monitorObject)
      {
        try
        {
          // The timeouts are stored before parsing, so a call rejected for a bad address still
          // replaces them, while _ipEndPoint keeps its earlier value.
          _timeouts = timeouts;
          // IPAddress.Parse throws on text that is not an IP address, and IPEndPoint throws on a
          // port outside 0 to 65535. Both exceptions reach the catch, and Connect returns false.
          _ipEndPoint = new IPEndPoint(IPAddress.Parse(ip), port);
          Logger.Info("Try to connect to {0}", _ipEndPoint);
          // Any client left from an earlier call (failed, timed out or never disconnected) is
          // closed, so a fresh client with these timeouts is connected.
          if (_tcpClientProvider.CurrentCanBeClosed())
          {
            _tcpClientProvider.CloseCurrent();
          }
          // TcpClient.Connect blocks until it connects or fails; the send and receive timeouts do
          // not limit it.
          _tcpClientProvider.Current(timeouts.SendTimeout, timeouts.ReceiveTimeout).Connect(_ipEndPoint);

          return _tcpClientProvider.IsCurrentConnected;
        }
        catch (Exception e)
        {
          Logger.Error(e, "An error occurred during connection to {0}:{1} with message.", ip, port);
          return false;
        }
      }
    }

    public void Disconnect()
    {
      lock (_monitorObject)
      {
        Logger.Info("Closing connection to: {0}", _ipEndPoint);
        if (_tcpClientProvider.CurrentCanBeClosed())
        {
          _tcpClientProvider.CloseCurrent();
          _timeouts = null;
        }
      }
    }

    #endregion

    #region ITcpCommunicator members

    public void SendRequest(byte[] request)
    {
      lock (_monitorObject)
      {
        // Current returns the client Connect created; its timeout arguments take effect only if no
        // client is cached.
        var tcpClient = _tcpClientProvider.Current(_timeouts.SendTimeout, _timeouts.ReceiveTimeout);
        // The NetworkStream created by GetStream owns the socket, so it is not disposed here;
        // the connection stays open.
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
        var tcpClient = _tcpClientProvider.Current(_timeouts.SendTimeout, _timeouts.ReceiveTimeout);
        var networkStream = tcpClient.GetStream();
        {
          // Returns whatever the stream yields first, waiting at most ReceiveTimeout for the first
          // bytes.
          return _networkStreamReader.Read(networkStream);
        }
      }
    }

    public byte[] SendRequestAndGetResponse(byte[] request)
    {
      lock (_monitorObject)
      {
        var tcpClient = _tcpClientProvider.Current(_timeouts.SendTimeout, _timeouts.ReceiveTimeout);
        var networkStream = tcpClient.GetStream();
        {
          // Write and read share one lock, so another thread using this handler cannot send in
          // between and take this response.
          _networkStreamWriter.Write(request, networkStream);
          while (!networkStream.DataAvailable && !networkStream.CanRead)
          {
            Thread.Sleep(20);
          }

          return _networkStreamReader.Read(networkStream);
        }
      }
    }

    #endregion

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
  }
}
