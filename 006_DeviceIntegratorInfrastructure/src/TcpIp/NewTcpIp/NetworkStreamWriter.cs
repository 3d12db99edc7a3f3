/*
 * Sends a request's bytes over a NetworkStream and logs the send, decoding the bytes with
 * Encoding.Default and also through the ArrayToString extension.
 */
using System.Net.Sockets;
using System.Text;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using NLog;

namespace DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp
{
  [Dependency]
  public class NetworkStreamWriter : INetworkStreamWriter
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public NetworkStreamWriter()
    {
    }

    public void Write(byte[] data, NetworkStream stream)
    {
      Logger.Info($"{nameof(NetworkStreamWriter)}.{nameof(Write)}:: Send Request start");
      // The content is logged only after Write returns, so a write that throws leaves just the
      // start message in the log.
      stream.Write(data, 0, data.Length);

      Logger.Info($"{nameof(NetworkStreamWriter)}.{nameof(Write)}::Send as string: {Encoding.Default.GetString(data, 0, data.Length)}");
      Logger.Info($"{nameof(NetworkStreamWriter)}.{nameof(Write)}::Send raw: {data.ArrayToString()}");
      Logger.Info($"{nameof(NetworkStreamWriter)}.{nameof(Write)}:: Send Request end");
    }
  }
}
