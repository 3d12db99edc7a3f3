using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using DeviceIntegrator.Tests.Host;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Station
{
    /// <summary>
    /// All tests here share one running program and rewrite its station file, so each test restores
    /// what it changes.
    /// </summary>
    [Collection(RunningProgramCollection.Name)]
    public sealed class StationContextTests
    {
        private readonly RunningProgram _program;

        public StationContextTests(RunningProgram program) => _program = program;

        /// <summary>
        /// The file is reread on every call, so a value taken before a save stays a snapshot to
        /// compare against.
        /// </summary>
        private static JsonElement StationFile() =>
            JsonDocument.Parse(File.ReadAllText(Path.Combine(RunningProgram.StationFolder, "app.cfg.json"))).RootElement;

        /// <summary>
        /// The hubs report the version of the assembly that holds Startup.
        /// </summary>
        private static string Version => typeof(DeviceIntegrator.Startup).Assembly.GetName().Version.ToString();

        [Fact]
        public async Task ApplicationHub_GetApplicationContext_ReturnsTheStationFile()
        {
            await using var client = await HubClient.Open(_program, "/applicationHub");
            // The application hub answers the call directly and uses the full key names.
            var context = await client.Connection.InvokeAsync<JsonElement>("GetApplicationContext");

            var file = StationFile();
            foreach (var key in new[] { "EndpointId", "ClubNumber", "Company", "Host", "Port" })
            {
                Assert.Equal(file.GetProperty(key).GetString(), context.GetProperty(key).GetString());
            }
            Assert.Equal(Version, context.GetProperty("Version").GetString());
        }

        [Theory]
        [InlineData("GetApplicationContext", "sendApplicationContext")]
        [InlineData("OnReconnected", "diReconnect")]
        public async Task NotificationHub_SendsTheStationContextInShortKeys_AndDoesNotTellTheCallerToClose(string method, string answerEvent)
        {
            // This is the default hub. It answers through a named event rather than a return
            // value.
            await using var client = await HubClient.Open(_program);
            var closes = 0;
            // Disposing the subscription at the end stops the counter from changing after the
            // test.
            using var _ = client.Connection.On("orderedClose", () => closes++);
            var context = await client.Call(method, answerEvent);
            // Messages on one connection arrive in order. Once this second answer is in, any
            // orderedClose sent for the first call would already have been counted.
            await client.Call("GetApplicationContext", "sendApplicationContext");
            Assert.Equal(0, closes);

            var file = StationFile();
            // The short keys are i for Company, p for ClubNumber, e for EndpointId and v for
            // Version.
            Assert.Equal(file.GetProperty("Company").GetString(), context.GetProperty("i").GetString());
            Assert.Equal(file.GetProperty("ClubNumber").GetString(), context.GetProperty("p").GetString());
            Assert.Equal(file.GetProperty("EndpointId").GetString(), context.GetProperty("e").GetString());
            Assert.Equal(Version, context.GetProperty("v").GetString());
        }

        [Fact]
        public async Task DoSaveConfig_WritesCompanyAndTrimmedClubNumber_KeepsTheConnection_AndBlankFieldsChangeNothing()
        {
            var before = StationFile();
            var host = new Uri(before.GetProperty("Host").GetString());
            var snDat = Path.Combine(RunningProgram.StationFolder, "SN.dat");
            var snDatBefore = File.Exists(snDat) ? File.ReadAllText(snDat) : null;
            // The host is split into scheme and authority, so a default port stays out and a
            // custom port stays in.
            object Request(string company, string club) => new
            {
                MasterCompany = company,
                ClubNumber = club,
                Protocol = host.Scheme,
                Host = host.Authority,
                PosWebApi = "PosWebApi",
                EndpointId = before.GetProperty("EndpointId").GetString(),
            };

            await using var client = await HubClient.Open(_program);
            try
            {
                // The padded club number checks that surrounding spaces are trimmed before the
                // save.
                var answer = await client.Call("DoSaveConfig", "sendSaveConfigResult", Request("Station company", " 42 "));
                Assert.True(answer.GetProperty("Status").GetBoolean());

                var after = StationFile();
                Assert.Equal("Station company", after.GetProperty("Company").GetString());
                Assert.Equal("42", after.GetProperty("ClubNumber").GetString());
                foreach (var key in new[] { "EndpointId", "Host", "Port" })
                {
                    Assert.Equal(before.GetProperty(key).GetString(), after.GetProperty(key).GetString());
                }
                // The save also writes the endpoint id on its own to SN.dat.
                Assert.Equal(before.GetProperty("EndpointId").GetString(), File.ReadAllText(snDat));

                // The next read of the context sees the saved file.
                var context = await client.Call("GetApplicationContext", "sendApplicationContext");
                Assert.Equal("Station company", context.GetProperty("i").GetString());
                Assert.Equal("42", context.GetProperty("p").GetString());

                // Blank fields leave the station as it is.
                Assert.True((await client.Call("DoSaveConfig", "sendSaveConfigResult", new { ClubNumber = " " })).GetProperty("Status").GetBoolean());
                // The whole JSON text is compared, so any key written by the blank request would
                // show up.
                Assert.Equal(after.ToString(), StationFile().ToString());
            }
            finally
            {
                // This puts the company and club back. SN.dat is restored separately because the
                // save rewrites it.
                await client.Call("DoSaveConfig", "sendSaveConfigResult",
                    Request(before.GetProperty("Company").GetString(), before.GetProperty("ClubNumber").GetString()));
                if (snDatBefore == null)
                {
                    File.Delete(snDat);
                }
                else
                {
                    File.WriteAllText(snDat, snDatBefore);
                }
            }
        }

        [Fact]
        public async Task DoSaveConfig_WithAHostAndNoPosWebApi_SavesTheHost()
        {
            var before = StationFile();
            var host = new Uri(before.GetProperty("Host").GetString());
            var snDat = Path.Combine(RunningProgram.StationFolder, "SN.dat");
            var snDatBefore = File.Exists(snDat) ? File.ReadAllText(snDat) : null;
            var company = before.GetProperty("Company").GetString();

            await using var client = await HubClient.Open(_program);
            try
            {
                var answer = await client.Call("DoSaveConfig", "sendSaveConfigResult", new { MasterCompany = company, Protocol = "http", Host = "127.0.0.1:1" });

                Assert.True(answer.GetProperty("Status").GetBoolean());
                Assert.Equal("http://127.0.0.1:1", StationFile().GetProperty("Host").GetString());
            }
            finally
            {
                // This restores the original host and sends the PosWebApi segment, as the other
                // test's requests do.
                await client.Call("DoSaveConfig", "sendSaveConfigResult",
                    new { MasterCompany = company, Protocol = host.Scheme, Host = host.Authority, PosWebApi = "PosWebApi" });
                if (snDatBefore == null)
                {
                    File.Delete(snDat);
                }
                else
                {
                    File.WriteAllText(snDat, snDatBefore);
                }
            }
        }
    }
}
