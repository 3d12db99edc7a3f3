using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter.EpsonItalyApiClient;
using Xunit;

namespace DeviceIntegrator.Tests.Printers
{
    public class EpsonItalyApiClientTests
    {
        [Theory]
        [InlineData(200, "{\"ModuleName\":\"FP\",\"ErrorCode\":\"E42\"}", "E42")]
        [InlineData(200, "{\"ModuleName\":\"FP\"}", null)]
        [InlineData(500, "{\"ErrorCode\":\"E42\"}", "Failed to connect to printer host")]
        [InlineData(200, "", "Failed to connect to printer host")]
        public void PrinterState_ReadsTheHostsErrorCode_AndReportsAFailedAnswerAsAnError(int status, string body, string errorCode)
        {
            // Binding port 0 and stopping again gives the listener a port that was free a moment
            // ago.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var host = new HttpListener();
            host.Prefixes.Add($"http://localhost:{port}/");
            host.Start();
            string path = null;
            // This serves exactly one request, records its path and answers with the given status
            // and body.
            var serve = Task.Run(() =>
            {
                var context = host.GetContext();
                path = context.Request.Url.AbsolutePath;
                context.Response.StatusCode = status;
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            });

            var state = new EpsonItalyApiClient(new Settings(port)).GetPrinterState();
            // The wait is bounded so a client that never calls cannot hang the run.
            serve.Wait(5000);

            // A 500 and an empty body both come back as the connection message. A 200 without
            // ErrorCode gives null.
            Assert.Equal(("/peri/print/state", errorCode), (path, state.ErrorCode));
        }

        private sealed class Settings(int port) : IEpsonItalyPrinterSettings
        {
            public int LocalHostPort => port;
        }
    }
}
