using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using DeviceIntegrator.Tests.Host;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Station
{
    [Collection(RunningProgramCollection.Name)]
    public sealed class DeviceConfigurationTests
    {
        private readonly RunningProgram _program;

        public DeviceConfigurationTests(RunningProgram program) => _program = program;

        [Fact]
        public async Task DoDownloadConfiguration_AnswersWhatPosWebServes()
        {
            // Skip lets comments in the sample file parse; without it JsonDocument.Parse throws on
            // them.
            var served = JsonDocument.Parse(File.ReadAllText(RunningProgram.PosWebSample), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip })
                .RootElement.GetProperty("DevicesConfiguration").EnumerateArray()
                .Select(x => x.GetProperty("Key").GetString() + "=" + x.GetProperty("Value").GetString()).OrderBy(x => x);

            await using var client = await HubClient.Open(_program);
            var answer = await client.Call("DoDownloadConfiguration", "sendDownloadConfigurationResult");

            Assert.True(answer.GetProperty("Status").GetBoolean());
            // Both sides are compared as sorted "Key=Value" strings, so order does not matter but
            // a missing or extra pair does.
            Assert.Equal(served, answer.GetProperty("Configuration").EnumerateArray()
                .Select(x => x.GetProperty("Key").GetString() + "=" + x.GetProperty("Value").GetString()).OrderBy(x => x));
        }

        [Fact]
        public async Task DoGetDevicesConfiguration_ListsTheDevicesOfDoGetDevices_WithTheSelectedOneFlagged()
        {
            await using var client = await HubClient.Open(_program);
            // DoGetDevices returns its list directly instead of answering on a reply event.
            var devices = await client.Connection.InvokeAsync<JsonElement>("DoGetDevices");
            var printers = await client.Call("DoGetAvailablePrinters", "sendGetAvailablePrintersResult");
            var answer = await client.Call("DoGetDevicesConfiguration", "sendGetDevicesConfigurationResult");

            Assert.True(answer.GetProperty("Status").GetBoolean(), answer.ToString());
            var listed = answer.GetProperty("DeviceListModelCollection").EnumerateArray()
                .SelectMany(g => g.GetProperty("DevicesList").EnumerateArray()).ToList();
            // Every device of DoGetDevices must be listed exactly once, because sorted sequences
            // have to match one for one.
            Assert.Equal(
                devices.EnumerateArray().Select(x => x.GetProperty("Kind").GetString() + "/" + x.GetProperty("Name").GetString()).OrderBy(x => x),
                listed.Select(x => x.GetProperty("DeviceKind").GetString() + "/" + x.GetProperty("DeviceImplementationTypeName").GetString()).OrderBy(x => x));
            // The card printer is listed even though none of the three selected devices is a card
            // printer.
            Assert.Contains("CardPrinter/ZebraPrinter", listed.Select(x => x.GetProperty("DeviceKind").GetString() + "/" + x.GetProperty("DeviceImplementationTypeName").GetString()));

            // Devices marked [VirtualDevice] are never offered; of the ones PosWeb selects, these three are not marked.
            Assert.DoesNotContain(listed, x => x.GetProperty("DeviceImplementationTypeName").GetString() == "VirtualLockerManager");
            // Exactly these three devices are selected; any other selected device fails the test.
            Assert.Equal(new[] { "VirtualCardReader", "VirtualPosnetThermal", "VirtualTransactionTerminal" },
                listed.Where(x => x.GetProperty("IsSelected").GetBoolean()).Select(x => x.GetProperty("DeviceImplementationTypeName").GetString()).OrderBy(x => x));

            Assert.True(printers.GetProperty("Status").GetBoolean());
            // The printer lists are compared as raw JSON text, so their order must match too.
            Assert.Equal(printers.GetProperty("Printers").ToString(), answer.GetProperty("SystemPrinters").ToString());
            if (!OperatingSystem.IsWindows())
            {
                // Off Windows there are no system printers to list.
                Assert.Equal(0, printers.GetProperty("Printers").GetArrayLength());
            }
        }

        [Theory]
        [InlineData("SignatureReader", true)]
        [InlineData("CardPrinter", true)]
        [InlineData("DocumentScanner", true)]
        [InlineData("TicketPrinter", false)]
        [InlineData("FingerprintReader", false)]
        public async Task CheckIfDeviceIsSelected_FollowsThePosWebSelection(string kind, bool selected)
        {
            await using var client = await HubClient.Open(_program);
            // The device kind is passed inside an object as Device, not as a plain string.
            Assert.Equal(selected, await client.Connection.InvokeAsync<bool>("CheckIfDeviceIsSelected", new { Device = kind }));
        }
    }
}
