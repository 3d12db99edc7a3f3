using System;
using System.Threading;
using System.Threading.Tasks;
using DeviceIntegrator.Tests.Host;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Station
{
    [Collection(RunningProgramCollection.Name)]
    public sealed class MaintenanceTests
    {
        private readonly RunningProgram _program;

        public MaintenanceTests(RunningProgram program) => _program = program;

        private async Task<bool> LogShows(string text)
        {
            for (var i = 0; i < 50 && !_program.Output.Contains(text); i++)
            {
                await Task.Delay(100);
            }
            return _program.Output.Contains(text);
        }

        [Fact]
        public async Task DoLog_WritesTheClientsTextToTheLog_ButNotABlankOne()
        {
            var text = "Station client says " + Guid.NewGuid();
            await using var client = await HubClient.Open(_program);
            await client.Connection.InvokeAsync("DoLog", new { Message = "   " });
            await client.Connection.InvokeAsync("DoLog", new { Message = text });

            Assert.True(await LogShows("[Log] " + text), _program.Output);
            Assert.DoesNotContain("[Log]    \n", _program.Output.Replace("\r", ""));
        }

        [Fact]
        public async Task DoAcceptDiUpdate_Acknowledges_AndStartsNoUpdateWhenPosWebHasNone()
        {
            await using var client = await HubClient.Open(_program);
            var answer = await client.Call("DoAcceptDiUpdate", "doAcceptDiUpdateResult");

            Assert.True(answer.GetProperty("Status").GetBoolean());
            Assert.True(await LogShows("Client accepted DI update"));
            Assert.DoesNotContain("Downloading", _program.Output);
        }

        [Fact]
        public async Task RestartApplication_InConsoleMode_OnlyAsksForAManualRestart()
        {
            await using var client = await HubClient.Open(_program);
            var failure = client.Listen("sendGetAvailablePrintersResult");
            await client.Connection.InvokeAsync("RestartApplication");

            Assert.True(await LogShows("DeviceIntegrator in console mode is unrestartable, please restart the app manually"));
            Assert.False(failure.IsCompleted);
            using var http = new System.Net.Http.HttpClient();
            Assert.Equal("pong", await http.GetStringAsync(_program.ProgramUrl + "/Ping"));
        }
    }
}
