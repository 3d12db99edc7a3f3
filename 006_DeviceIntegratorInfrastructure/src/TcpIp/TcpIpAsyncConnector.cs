using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using NLog;

namespace DeviceIntegrator.Infrastructure.TcpIp
{
  /// <summary>
  /// The TCP/IP connector class.
  /// <br />
  /// <br />
  /// <br />
  /// It wraps a <see cref="TcpClient" />.
  /// The underlying socket is used to send data (via the <see cref="Write" /> method).
  /// It receives data asynchronously.
  /// When the valid data are received, <see cref="DataReceived" /> event is raised.
  /// </summary>
  [Dependency]
  public class TcpIpAsyncConnector : ITcpIpConnector
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private TcpClient _client;
    private readonly byte[] _inBuffer = new byte[1024];
    private TimeSpan _openTimeout = TimeSpan.FromSeconds(1);
    private TimeSpan _receiveTimeout = TimeSpan.FromSeconds(1);
    private TimeSpan _sendTimeout = TimeSpan.FromSeconds(1);

    #region ITcpIpConnector Members

    /// <summary>
    /// The remote device's IP address.
    /// </summary>
    public IPAddress RemoteLocation { get; private set; }

    /// <summary>
    /// The remote device's TCP port.
    /// </summary>
    private int Port { get; set; }

    /// <summary>
    /// Target device's IP and port.
    /// </summary>
    public string Target => $"{RemoteLocation}:{Port}";

    /// <summary>
    /// Target device's IP and port.
    /// </summary>
    public string Destination => $"{RemoteLocation}:{Port}";

    /// <summary>
    /// Indicated connection state.
    /// </summary>
    public bool IsConnected => _client is { Connected: true };

    /// <summary>
    /// <inheritdoc cref="ITcpIpConnector.SendTimeout" />
    /// </summary>
    public TimeSpan SendTimeout { get => _sendTimeout; set => _sendTimeout = value; }

    /// <summary>
    /// <inheritdoc cref="ITcpIpConnector.ReceiveTimeout" />
    /// </summary>
    public TimeSpan ReceiveTimeout { get => _receiveTimeout; set => _receiveTimeout = value; }

    /// <summary>
    /// <inheritdoc cref="ITcpIpConnector.OpenTimeout" />
    /// </summary>
    public TimeSpan OpenTimeout { get => _openTimeout; set => _openTimeout = value; }

    /// <summary>
    /// Closes a TCP connection.
    /// </summary>
    public void Close()
    {
      // Close is a no-op when no client exists, so it is safe to call before every Connect and
      // after a failed write.
      if (_client != null)
      {
        _client.Close();
        // Clearing the target here means Disconnect logs and Target report an empty address after
        // the close.
        RemoteLocation = null;
        Port = 0;
        _client = null;
      }
    }

    /// <summary>
    /// Connects to a device with given IP address and TCP port.
    /// <br />
    /// <br />
    /// <br />
    /// It starts receiving data.
    /// </summary>
    public bool Connect(IPAddress ipAddress, int port)
    {
      var result = false;
      // Any previous connection is dropped first, so one connector instance only ever holds one
      // socket.
      Close();

      RemoteLocation = ipAddress;
      Port = port;

      // Timeouts are copied into the socket only at connect time; changing the properties later
      // affects the next Connect only.
      _client = new TcpClient
                {
                  SendTimeout = Convert.ToInt32(_sendTimeout.TotalMilliseconds),
                  ReceiveTimeout = Convert.ToInt32(_receiveTimeout.TotalMilliseconds)
                };

      Logger.Debug("Trying to connect to {0}", Target);
      var asyncResult = _client.BeginConnect(ipAddress, port, null, null);

      // WaitOne bounds the connect attempt by OpenTimeout; with the default of one second a device
      // that does not answer within 1000 ms counts as unreachable.
      if (asyncResult.AsyncWaitHandle.WaitOne(_openTimeout))
      {
        result = true;
        // EndConnect can still throw here if the connect completed with an error, so result may be
        // true while the exception propagates to the caller.
        _client.EndConnect(asyncResult);
      }
      else
      {
        _client.Close();
        _client = null;
      }

      if (IsConnected)
      {
        Logger.Info("Connected to {0}", Target);
        // Connected is raised before receiving starts, so handlers can subscribe to DataReceived
        // without missing the first bytes.
        OnConnect();
        HandleReceive();
      }
      return result;
    }

    /// <summary>
    /// Sends data through the socket.
    /// </summary>
    public int Write(byte[] data)
    {
      Logger.Debug("Writing data to {0}", Target);
      // Returns 0 rather than throwing when there is no socket, so callers must treat 0 as
      // "nothing sent".
      if (_client?.Client == null)
      {
        return 0;
      }

      try
      {
        return _client.Client.Send(data);
      }
      catch
      {
        // Any send failure tears the connection down and raises Disconnected.
        Disconnect();
        return 0;
      }
    }

    #endregion

    /// <summary>
    /// Gets the stream.
    /// </summary>
    public NetworkStream GetStream()
    {
      return _client?.GetStream();
    }

    private void Disconnect()
    {
      Close();
      Logger.Info("Disconnect from {0}", Target);
      Disconnected?.Invoke(this);
    }

    #region Events

    /// <summary>
    /// It is called on connected.
    /// </summary>
    public event Action<TcpIpAsyncConnector> Connected;

    /// <summary>
    /// It is called on Data received.
    /// </summary>
    public event Action<TcpIpAsyncConnector, byte[]> DataReceived;

    /// <summary>
    /// It is called on disconnected.
    /// </summary>
    public event Action<TcpIpAsyncConnector> Disconnected;

    #endregion

    /// <summary>
    /// Starts one asynchronous receive into the shared 1024-byte buffer; each completion re-arms
    /// it, so only one receive is outstanding at a time.
    /// </summary>
    private void HandleReceive()
    {
      try
      {
        if (_client?.Client != null && _client.Connected)
        {
          _client.Client.BeginReceive(_inBuffer, 0, _inBuffer.Length, SocketFlags.None, InternalDataReceived, _client.Client);
        }
      }
      catch (Exception e)
      {
        Logger.Error(e, "Exception occurred on handling revieve from {0}", Target);
      }
    }

    private void InternalDataReceived(IAsyncResult ar)
    {
      try
      {
        // A zero-byte read means the peer closed the connection; the client is then closed and
        // Disconnected is raised.
        if (!TryGetReceivedDataLength(ar, out var dataCount))
        {
          if (_client != null && ReferenceEquals(_client.Client, ar.AsyncState))
          {
            Disconnect();
          }
          return;
        }

        try
        {
          // A fresh copy is handed to subscribers because the shared buffer is overwritten by the
          // next receive.
          var receivedData = new byte[dataCount];
          Array.Copy(_inBuffer, receivedData, dataCount);
          DataReceived?.Invoke(this, receivedData);
        }
        catch (Exception e)
        {
          // Exceptions thrown by DataReceived handlers other than SocketException are swallowed so
          // that receiving continues.
          if (e is SocketException)
          {
            Disconnect();
            return;
          }
        }
        HandleReceive();
      }
      catch
      {
        Disconnect();
      }
    }

    private bool TryGetReceivedDataLength(IAsyncResult asyncResult, out int dataCount)
    {
      if (_client?.Client != null && _client.Connected)
      {
        dataCount = _client.Client.EndReceive(asyncResult);
        Logger.Debug("Received some data (no. of bytes: {0}) from {1}:{2}", dataCount, RemoteLocation, Port);
        // Zero is reported as failure because EndReceive returns 0 only on a graceful remote
        // shutdown.
        return dataCount > 0;
      }

      dataCount = 0;
      return false;
    }

    private void OnConnect()
    {
      Connected?.Invoke(this);
    }
  }
}
