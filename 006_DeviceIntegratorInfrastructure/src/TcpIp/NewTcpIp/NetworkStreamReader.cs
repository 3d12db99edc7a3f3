/*
 * Reads one response from a NetworkStream into a byte array and logs it, decoded with the
 * runtime's Encoding.Default and again through the ArrayToString extension.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using NLog;

namespace DeviceIntegrator.Infrastructure.TcpIp.NewTcpIp
{
  [Dependency]
  public class NetworkStreamReader : INetworkStreamReader
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public byte[] Read(NetworkStream stream)
    {
      Logger.Info("Get Response start");
      var response = ReadStream(stream);

      Logger.Info("Received as string: " + Encoding.Default.GetString(response, 0, response.Length));
      Logger.Info("Received raw: " + response.ArrayToString());
      Logger.Info("Get Responseend");
      return response;
    }

    private static byte[] ReadStream(NetworkStream stream)
    {
      var result = new List<byte>();

      // The first Read blocks until at least one byte arrives, the peer closes (Read returns 0 and
      // nothing is added) or the receive timeout ends it with an exception. After that, reading
      // continues only while DataAvailable reports bytes already buffered. For example, 300
      // buffered bytes come back as 128 + 128 + 44, and bytes arriving after the buffer drains are
      // left for the next call.
      do
      {
        var buf = new byte[128];
        var read = stream.Read(buf, 0, buf.Length);
        // Take(read) keeps only the bytes this call filled, so a short read adds none of the
        // leftover zeros.
        result.AddRange(buf.Take(read));
      } while (stream.DataAvailable);

      return result.ToArray();
    }
  }
}
