/*
 * Exposes TcpClient through the ITcpClient interface. It inherits from TcpClient and implements
 * each interface member explicitly by forwarding to the inherited member of the same name, adding
 * no state of its own. Write is its one public addition and sends directly on the underlying
 * socket instead of through a NetworkStream.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp
{
  [Dependency(LifetimeScope = LifetimeScope.AlwaysUnique)]
  public class TcpClientWrapper : TcpClient, ITcpClient
  {
    /// <summary>
    /// Socket.Send returns the number of bytes it sent and throws if the socket is not connected.
    /// </summary>
    public int Write(byte[] data)
    {
      return Client.Send(data);
    }

    /// <summary>
    /// These members are reached only through an ITcpClient reference and pass reads and writes
    /// straight to the inherited TcpClient properties, so timeouts are in milliseconds as TcpClient
    /// defines them.
    /// </summary>
    int ITcpClient.SendTimeout { get => SendTimeout; set => SendTimeout = value; }
    int ITcpClient.ReceiveTimeout { get => ReceiveTimeout; set => ReceiveTimeout = value; }
    int ITcpClient.SendBufferSize { get => SendBufferSize; set => SendBufferSize = value; }
    int ITcpClient.ReceiveBufferSize { get => ReceiveBufferSize; set => ReceiveBufferSize = value; }
    bool ITcpClient.ExclusiveAddressUse { get => ExclusiveAddressUse; set => ExclusiveAddressUse = value; }
    bool ITcpClient.Connected => Connected;
    int ITcpClient.Available => Available;
    /// <summary>
    /// Setting Client replaces the socket TcpClient works on, so later Connect, Write and GetStream
    /// calls use the new socket.
    /// </summary>
    Socket ITcpClient.Client { get => Client; set => Client = value; }
    LingerOption ITcpClient.LingerState { get => LingerState; set => LingerState = value; }
    bool ITcpClient.NoDelay { get => NoDelay; set => NoDelay = value; }

    IAsyncResult ITcpClient.BeginConnect(
      IPAddress[] addresses,
      int port,
      AsyncCallback requestCallback,
      object state)
    {
      return BeginConnect(addresses, port, requestCallback, state);
    }

    IAsyncResult ITcpClient.BeginConnect(
      IPAddress address,
      int port,
      AsyncCallback requestCallback,
      object state)
    {
      return BeginConnect(address, port, requestCallback, state);
    }

    IAsyncResult ITcpClient.BeginConnect(
      string host,
      int port,
      AsyncCallback requestCallback,
      object state)
    {
      return BeginConnect(host, port, requestCallback, state);
    }

    void ITcpClient.Close()
    {
      Close();
    }

    void ITcpClient.Connect(IPAddress[] ipAddresses, int port)
    {
      Connect(ipAddresses, port);
    }

    void ITcpClient.Connect(IPEndPoint remoteEP)
    {
      Connect(remoteEP);
    }

    void ITcpClient.Connect(IPAddress address, int port)
    {
      Connect(address, port);
    }

    Task ITcpClient.ConnectAsync(IPAddress address, int port)
    {
      return ConnectAsync(address, port);
    }

    Task ITcpClient.ConnectAsync(string host, int port)
    {
      return ConnectAsync(host, port);
    }

    Task ITcpClient.ConnectAsync(IPAddress[] addresses, int port)
    {
      return ConnectAsync(addresses, port);
    }

    void ITcpClient.EndConnect(IAsyncResult asyncResult)
    {
      EndConnect(asyncResult);
    }

    /// <summary>
    /// TcpClient.GetStream throws when the client is not connected.
    /// </summary>
    NetworkStream ITcpClient.GetStream()
    {
      return GetStream();
    }
  }
}
