/*
 * Checks the started program from outside: it answers HTTP, CORS on a hub's negotiate endpoint
 * admits only the PosWeb origin, each hub route accepts a SignalR connection, and the devices
 * named in the PosWeb data were initialized. Every test gets the one RunningProgram fixture of the
 * collection, so all of them see the same process and the same captured console output.
 */
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace DeviceIntegrator.Tests.Host
{
    [Collection(RunningProgramCollection.Name)]
    public sealed class StartTests
    {
        private readonly RunningProgram _program;

        public StartTests(RunningProgram program) => _program = program;

        [Fact]
        public async Task Ping_AnswersPong()
        {
            using var client = new HttpClient();
            Assert.Equal("pong", await client.GetStringAsync(_program.ProgramUrl + "/Ping"));
        }

        /// <summary>
        /// A null origin stands for the PosWeb URL, which is only known at run time and so cannot
        /// be an attribute argument; port 1 gives an origin the program was not pointed at.
        /// </summary>
        [Theory]
        [InlineData("http://127.0.0.1:1", false)]
        [InlineData(null, true)]
        public async Task BrowserPage_MayCallTheHubs_OnlyFromThePosWebHost(string origin, bool allowed)
        {
            origin ??= _program.PosWebUrl;
            using var client = new HttpClient();
            // An OPTIONS request with Origin and Access-Control-Request-Method is the preflight a
            // browser sends before a cross-origin POST; the origin counts as allowed only when the
            // answer's Access-Control-Allow-Origin header names it.
            using var preflight = new HttpRequestMessage(HttpMethod.Options, _program.ProgramUrl + "/notificationHub/negotiate");
            preflight.Headers.Add("Origin", origin);
            preflight.Headers.Add("Access-Control-Request-Method", "POST");
            using var response = await client.SendAsync(preflight);
            Assert.Equal(allowed, response.Headers.TryGetValues("Access-Control-Allow-Origin", out var allowedOrigins) && allowedOrigins.Contains(origin));
        }

        [Theory]
        [InlineData("/notificationHub")]
        [InlineData("/receiptPrinterHub")]
        [InlineData("/transactionTerminalHub")]
        [InlineData("/magneticCardUtilityHub")]
        [InlineData("/fingerprintScannerHub")]
        [InlineData("/applicationHub")]
        [InlineData("/cardSupplierHub")]
        [InlineData("/fiscalizationControlHub")]
        [InlineData("/ticketPrinterHub")]
        public async Task Hub_AcceptsAConnection(string path)
        {
            await using var connection = new HubConnectionBuilder().WithUrl(_program.ProgramUrl + path).Build();
            await connection.StartAsync();
            Assert.Equal(HubConnectionState.Connected, connection.State);
        }

        [Fact]
        public void DevicesSelectedByPosWeb_AreInitialized()
        {
            foreach (var device in new[] { "VirtualPosnetThermal", "VirtualTransactionTerminal", "VirtualCardReader", "VirtualLockerManager",
                         "VirtualZebraPrinter", "VirtualSignatureReader", "VirtualDocumentScanner", "VirtualFiscalizationControl" })
            {
                // Output holds everything the program has logged so far, so each device must have
                // logged its initialization by the time the tests run.
                Assert.Contains("Initializing " + device, _program.Output);
            }
        }
    }
}
