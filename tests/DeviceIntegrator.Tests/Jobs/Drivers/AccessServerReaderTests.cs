using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DeviceIntegrator.Tests.Host;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Drivers
{
    [Collection(AccessServerReaderCollection.Name)]
    public sealed class AccessServerReaderTests
    {
        private readonly AccessServerReaderProgram _program;

        public AccessServerReaderTests(AccessServerReaderProgram program) => _program = program;

        [Fact]
        public async Task CardOnTheAccessServersReader_IsPushedAsACardScan()
        {
            // The reader subscribes with the station's endpoint id; the stand-in pushes only to that subscription.
            var station = Path.Combine(RunningProgram.StationFolder, "app.cfg.json");
            // The endpoint id comes from the station file the running program reads, so the stub
            // URL hits the reader's own subscription.
            var endpointId = JsonDocument.Parse(File.ReadAllText(station)).RootElement.GetProperty("EndpointId").GetString();
            await using var nh = await HubClient.Open(_program);
            // Listening starts before the card is posted, so the push cannot be missed.
            var scan = nh.Listen("sendCardScanResult");
            using var client = new HttpClient();
            var deadline = DateTime.UtcNow.AddSeconds(20);
            // The stub answers non-OK until the reader has subscribed. It is retried every 500 ms
            // for up to 20 s.
            while ((await client.PostAsync($"{AccessServerReaderProgram.GateUrl}/stub/card/{endpointId}/0045123", null)).StatusCode != HttpStatusCode.OK)
            {
                Assert.True(DateTime.UtcNow < deadline, "The reader did not subscribe:\n" + _program.Output);
                await Task.Delay(500);
            }
            var card = await scan.WaitAsync(TimeSpan.FromSeconds(20));

            Assert.Equal("0045123", card.GetProperty("cardNumber").GetString());
            // A card from the access server carries no user hash: an empty string, not null.
            Assert.Equal("", card.GetProperty("userUniqueHash").GetString());
        }
    }

    [Collection(AccessServerReaderDownCollection.Name)]
    public sealed class AccessServerReaderDownTests
    {
        private readonly AccessServerReaderDownProgram _program;

        public AccessServerReaderDownTests(AccessServerReaderDownProgram program) => _program = program;

        [Fact]
        public async Task ReaderWithTheAccessServerDown_LogsTheFailedSubscribe_AndConnectsAgain()
        {
            // A failed start closes the connection, the Subscribe after it fails, and the reader starts again 3 s later.
            var deadline = DateTime.UtcNow.AddSeconds(20);
            // Two "closed" lines prove that a closed connection was followed by a new start. The
            // whole output so far is counted.
            while (Regex.Matches(_program.Output, @"\[CardReader\] SignalR connection closed").Count < 2)
            {
                Assert.True(DateTime.UtcNow < deadline, "The reader did not connect again:\n" + _program.Output);
                await Task.Delay(500);
            }
            // This error is logged by the Subscribe that follows the failed start.
            Assert.Matches(@"ERROR \[CardReader\] Data cannot be sent because the connection is in the disconnected state", _program.Output);
        }
    }
}
