using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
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

        private Task<bool> LogShows(string text) => LogShows(_program, text);

        /// <summary>
        /// Output is written as the program runs, so this polls 50 times at 100 ms, about 5 s, and
        /// then checks one last time.
        /// </summary>
        internal static async Task<bool> LogShows(RunningProgram program, string text)
        {
            for (var i = 0; i < 50 && !program.Output.Contains(text); i++)
            {
                await Task.Delay(100);
            }
            return program.Output.Contains(text);
        }

        [Fact]
        public async Task DoLog_WritesTheClientsTextToTheLog_ButNotABlankOne()
        {
            var text = "Station client says " + Guid.NewGuid();
            await using var client = await HubClient.Open(_program);
            // InvokeAsync waits for the handler, so a logged blank line would already be in the
            // output when the real text shows.
            await client.Connection.InvokeAsync("DoLog", new { Message = "   " });
            await client.Connection.InvokeAsync("DoLog", new { Message = text });

            Assert.True(await LogShows("[Log] " + text), _program.Output);
            // Carriage returns are stripped so the check holds with either line ending.
            Assert.DoesNotContain("[Log]    \n", _program.Output.Replace("\r", ""));
        }

        [Fact]
        public async Task DoAcceptDiUpdate_Acknowledges_AndStartsNoUpdateWhenPosWebHasNone()
        {
            await using var client = await HubClient.Open(_program);
            var answer = await client.Call("DoAcceptDiUpdate", "doAcceptDiUpdateResult");

            Assert.True(answer.GetProperty("Status").GetBoolean());
            Assert.True(await LogShows("Client accepted DI update"));
            // The sample offers no update, so nothing is downloaded.
            Assert.DoesNotContain("Downloading", _program.Output);
        }

        [Fact]
        public async Task RestartApplication_InConsoleMode_OnlyAsksForAManualRestart()
        {
            await using var client = await HubClient.Open(_program);
            // No answer may arrive on this event after the restart request.
            var failure = client.Listen("sendGetAvailablePrintersResult");
            await client.Connection.InvokeAsync("RestartApplication");

            Assert.True(await LogShows("DeviceIntegrator in console mode is unrestartable, please restart the app manually"));
            Assert.False(failure.IsCompleted);
            using var http = new System.Net.Http.HttpClient();
            // The program still answers Ping, which shows that it was not stopped.
            Assert.Equal("pong", await http.GetStringAsync(_program.ProgramUrl + "/Ping"));
        }
    }

    /// <summary>
    /// These tests start their own program and write the Updates folder, so they do not run in
    /// parallel.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class UpdateCollection
    {
        public const string Name = "Program offered an update";
    }

    [Collection(UpdateCollection.Name)]
    public sealed class UpdateTests
    {
        /// <summary>The program with the PosWeb stand-in's sample data file, but for the update it offers.</summary>
        private sealed class UpdateProgram(string data) : RunningProgram(data, new Dictionary<string, string>());

        [Fact]
        public async Task DoAcceptDiUpdate_DownloadsTheOfferedPackage_AndUnpacksItInTheUpdateFolder()
        {
            var temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var updates = Path.Combine(RunningProgram.StationFolder, "Updates");
            // A leftover Updates folder would make the results below meaningless; it is removed in
            // finally.
            Assert.False(Directory.Exists(updates), updates + " is there already");
            Directory.CreateDirectory(temp);
            try
            {
                var package = Path.Combine(temp, "package.zip");
                using (var zip = ZipFile.Open(package, ZipArchiveMode.Create))
                using (var entry = new StreamWriter(zip.CreateEntry("DeviceIntegrator.txt").Open()))
                {
                    entry.Write("version 9.9.9");
                }
                var data = Path.Combine(temp, "posweb.data.json");
                // Filling the sample's null Version and Url with 9.9.9 and the package's file URI
                // makes the program offer this package as an update.
                File.WriteAllText(data, File.ReadAllText(RunningProgram.PosWebSample)
                    .Replace("\"Version\": null", "\"Version\": \"9.9.9\"").Replace("\"Url\": null", $"\"Url\": \"{new Uri(package).AbsoluteUri}\""));

                using var program = new UpdateProgram(data);
                await using (var client = await HubClient.Open(program))
                {
                    await client.Call("DoAcceptDiUpdate", "doAcceptDiUpdateResult");
                    // The last step starts the package's update.bat, which is not in it (and needs Windows).
                    Assert.True(await MaintenanceTests.LogShows(program, "An exception occurred during update process"), program.Output);
                }

                // The download is kept as <version>.zip and unpacked into a folder named after the
                // version.
                Assert.True(File.Exists(Path.Combine(updates, "9.9.9.zip")));
                Assert.Equal("version 9.9.9", File.ReadAllText(Path.Combine(updates, "9.9.9", "DeviceIntegrator.txt")));
            }
            finally
            {
                // Cleanup runs even when an assertion fails, so the next run finds no Updates
                // folder.
                Directory.Delete(temp, true);
                if (Directory.Exists(updates))
                {
                    Directory.Delete(updates, true);
                }
            }
        }
    }
}
