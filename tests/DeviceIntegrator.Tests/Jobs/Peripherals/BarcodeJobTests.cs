using System;
using System.Threading.Tasks;
using DeviceIntegrator.Tests.Host;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Peripherals
{
    /// <summary>The keyboard barcode reader: the magnetic card utility reads its configuration and hands scans to the MagneticCardUtilityHub.</summary>
    [Collection(PeripheralsCollection.Name)]
    public sealed class BarcodeJobTests
    {
        private readonly PeripheralsProgram _program;

        public BarcodeJobTests(PeripheralsProgram program) => _program = program;

        [Theory]
        // KeyboardScannerLengthDecoded is 10: a shorter scan is padded and sent with the raw one; a longer one is kept.
        [InlineData("4711", "0000004711,4711")]
        [InlineData("123456789012", "123456789012")]
        public async Task ScanFromTheUtility_ReachesNotificationHubClients_Decoded(string scan, string decoded)
        {
            await using var nh = await HubClient.Open(_program);
            await using var mcu = await HubClient.Open(_program, "/magneticCardUtilityHub");

            var config = await mcu.Connection.InvokeAsync<System.Text.Json.JsonElement>("GetConfiguration");
            Assert.True(config.GetProperty("IsEnabled").GetBoolean());
            Assert.Equal("%", config.GetProperty("Prefix").GetString());
            Assert.Equal("?", config.GetProperty("Sufix").GetString());
            Assert.Equal(40, config.GetProperty("SingleCharacterReadDurationMs").GetInt32());

            var answer = nh.Listen("sendBarcodeScan");
            await mcu.Connection.InvokeAsync("BarcodeReceived", new { Input = scan });
            Assert.Equal(decoded, (await answer.WaitAsync(TimeSpan.FromSeconds(20))).GetProperty("Barcode").GetString());
        }
    }
}
