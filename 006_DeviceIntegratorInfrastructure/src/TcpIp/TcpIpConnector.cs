using System;
using System.Net;
using System.Net.Sockets;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Infrastructure.TcpIp
{
  /// <summary>
  /// The TCP/IP connector class.
  /// <br />
  /// <br />
  /// <br />
  /// It extends a <see cref="TcpClient" />.
  /// The underlying socket is used to send data (via the <see cref="Write" /> method).
  /// </summary>
  [Dependency]
  public class TcpIpConnector : TcpClient, ITcpIpConnector
  {
    /// <summary>
    /// Indicated connection state.
    /// </summary>
    public bool IsConnected => Connected;

    /// <summary>
    /// The Send timeout.
    /// </summary>
    public TimeSpan SendTimeout
    {
      // The socket stores milliseconds as int; Convert.ToInt32 rounds, so 1.5 ms becomes 2 ms and
      // values above int.MaxValue ms throw.
      get => TimeSpan.FromMilliseconds(base.SendTimeout);
      set => base.SendTimeout = Convert.ToInt32(value.TotalMilliseconds);
    }

    /// <summary>
    /// The Receive timeout.
    /// </summary>
    public TimeSpan ReceiveTimeout
    {
      get => TimeSpan.FromMilliseconds(base.ReceiveTimeout);
      set => base.ReceiveTimeout = Convert.ToInt32(value.TotalMilliseconds);
    }

    /// <summary>
    /// Sends data through the socket.
    /// </summary>
    public int Write(byte[] data)
    {
      return Client.Send(data);
    }

    /// <summary>
    /// Explicit implementation adapts the void TcpClient.Connect to the interface's bool result;
    /// connection failures still surface as exceptions.
    /// </summary>
    bool ITcpIpConnector.Connect(IPAddress ipAddress, int port)
    {
      Connect(ipAddress, port);
      return IsConnected;
    }

    void ITcpIpConnector.Close()
    {
      Close();
    }

    NetworkStream ITcpIpConnector.GetStream()
    {
      return GetStream();
    }
  }
}
