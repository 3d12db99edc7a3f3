using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using DeviceIntegrator.Tests.Host;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Peripherals
{
    /// <summary>
    /// The card supplier hub on the Crt591CardSupplier over the CRT-591 stand-in: two cards in the stacker, a card
    /// at the front is taken after one sensor read. A failed issue re-opens the device, which reloads the stacker.
    /// </summary>
    [Collection(PeripheralsCollection.Name)]
    public sealed class CardSupplierJobTests
    {
        private readonly PeripheralsProgram _program;

        public CardSupplierJobTests(PeripheralsProgram program) => _program = program;

        private async Task<JsonElement[]> DeviceStatusesAtPosWeb() =>
            (await HubClient.Get(_program.PosWebUrl + "/stub/received")).GetProperty("DeviceStatuses").EnumerateArray().ToArray();

        [Fact]
        public async Task IssuedCard_IsReadInTheConfiguredFormat_ItsStatusReachesPosWeb_AndItsPickupIsPushed()
        {
            await using var supplier = await HubClient.Open(_program, "/cardSupplierHub");
            var before = (await DeviceStatusesAtPosWeb()).Length;
            var pickup = supplier.Listen("SendCardStatus");

            // The first card of the stacker, in Hex (CardSupplier.CardNumberFormat).
            Assert.Equal("04A10001", await supplier.Connection.InvokeAsync<string>("IssueNewCard", Array.Empty<int>()));
            Assert.True((await pickup.WaitAsync(TimeSpan.FromSeconds(20))).GetBoolean());

            var status = Assert.Single((await DeviceStatusesAtPosWeb())[before..]);
            Assert.Equal("CRT-591", status.GetProperty("DeviceModel").GetString());
            Assert.Equal("CardSupplier", status.GetProperty("DeviceKind").GetString());
            Assert.Equal("One card at the RF/IC card operation position. Few cards in stacker. The error card bin is not full.",
                status.GetProperty("DeviceStatus").GetString());

            // The reject takes the stacker's last card to the bin.
            await supplier.Connection.InvokeAsync("RejectCard");
            var error = await Assert.ThrowsAsync<HubException>(() => supplier.Connection.InvokeAsync<string>("IssueNewCard", Array.Empty<int>()));
            Assert.Contains("A0, Stacker is empty", error.Message);
        }
    }
}
