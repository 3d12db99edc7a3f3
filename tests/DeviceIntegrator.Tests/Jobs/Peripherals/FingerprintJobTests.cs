using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using DeviceIntegrator.Devices.Biometric;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.Suprema.BioMini;
using DeviceIntegrator.Tests.Host;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace DeviceIntegrator.Tests.Jobs.Peripherals
{
    /// <summary>The fingerprint jobs on the SupremaBioMiniReader, whose scanner's finger is the image file the test writes.</summary>
    [Collection(PeripheralsCollection.Name)]
    public sealed class FingerprintJobTests
    {
        private readonly PeripheralsProgram _program;

        public FingerprintJobTests(PeripheralsProgram program) => _program = program;

        /// <summary>A 64x64 PGM of diagonal ridges of the given period; period 0 gives a flat grey image.</summary>
        private static void WriteFinger(int period)
        {
            // Pixel i sits at column i % 64 and row i / 64. With period 8, column 5 on row 0 gives
            // 5 % 8 = 5, which is not below 4, so the pixel is 220. Period 0 is handled before any
            // modulo.
            var pixels = Enumerable.Range(0, 64 * 64)
                .Select(i => period == 0 ? (byte)128 : (byte)((i % 64 + 2 * (i / 64)) % period < period / 2 ? 30 : 220));
            // A binary PGM: the "P5" header with width, height and max value, then 4096 raw pixel
            // bytes.
            File.WriteAllBytes(PeripheralsProgram.FingerImage, "P5\n64 64\n255\n"u8.ToArray().Concat(pixels).ToArray());
        }

        /// <summary>What the reader computes from the same image in this process.</summary>
        private static FingerprintDto Expected()
        {
            // Points the reader in this process at the same file. The variable is cleared in
            // finally so nothing else in the process picks it up.
            Environment.SetEnvironmentVariable("XPERIX_STANDIN_IMAGE", PeripheralsProgram.FingerImage);
            try
            {
                return new SupremaBioMiniReader(new UFScannerManagerFactory()).GetFingerprint();
            }
            finally
            {
                Environment.SetEnvironmentVariable("XPERIX_STANDIN_IMAGE", null);
            }
        }

        [Fact]
        public async Task Fingerprint_IsTheTemplateTheReaderComputesFromTheImage()
        {
            await using var nh = await HubClient.Open(_program);
            await using var scanner = await HubClient.Open(_program, "/fingerprintScannerHub");

            // The image is written before Expected and before the hub call, so both read the same
            // finger.
            WriteFinger(8);
            var first = Expected();
            var answer = await nh.Call("DoGetFingerprint", "sendGetFingerprintResult");
            Assert.True(answer.GetProperty("Status").GetBoolean(), answer.ToString());
            Assert.Equal(first.Fingerprint, answer.GetProperty("Result").GetProperty("Fingerprint").GetBytesFromBase64());
            Assert.Equal(first.FingerprintQuality, answer.GetProperty("Result").GetProperty("FingerprintQuality").GetInt32());
            // Period 8 must reach a quality of at least 40.
            Assert.True(first.FingerprintQuality >= 40);

            Assert.True(await scanner.Connection.InvokeAsync<bool>("CheckIsAvailable"));
            // A different period must give a different template, which proves the template follows
            // the image.
            WriteFinger(6);
            var second = await scanner.Connection.InvokeAsync<JsonElement>("GetFingerprint");
            Assert.Equal(Expected().Fingerprint, second.GetProperty("Fingerprint").GetBytesFromBase64());
            Assert.NotEqual(first.Fingerprint, second.GetProperty("Fingerprint").GetBytesFromBase64());
        }

        [Theory]
        [InlineData(-1, FingerprintOperationStatus.DeviceError)]
        [InlineData(0, FingerprintOperationStatus.InsufficientQuality)]
        public async Task ACaptureThatFails_IsAnsweredWithItsStatusCode(int period, FingerprintOperationStatus status)
        {
            // A negative period removes the image, so the capture fails with DeviceError. Period 0
            // writes a flat grey image, which fails with InsufficientQuality.
            if (period < 0)
            {
                File.Delete(PeripheralsProgram.FingerImage);
            }
            else
            {
                WriteFinger(period);
            }
            // The connection opens only after the image is in place.
            await using var nh = await HubClient.Open(_program);

            var answer = await nh.Call("DoGetFingerprint", "sendGetFingerprintResult");

            Assert.False(answer.GetProperty("Status").GetBoolean());
            Assert.Equal(ErrorCodes.FingerprintScanner.CreateFromStatus(status), answer.GetProperty("FailureReason").GetString());
        }
    }

    /// <summary>The program PosWeb's sample configures has no fingerprint reader.</summary>
    [Collection(RunningProgramCollection.Name)]
    public sealed class NoFingerprintReaderTests
    {
        private readonly RunningProgram _program;

        public NoFingerprintReaderTests(RunningProgram program) => _program = program;

        [Fact]
        public async Task WithoutAReader_TheScannerIsUnavailable_AndAScanAnswersNotConnected()
        {
            await using var nh = await HubClient.Open(_program);
            await using var scanner = await HubClient.Open(_program, "/fingerprintScannerHub");

            Assert.False(await scanner.Connection.InvokeAsync<bool>("CheckIsAvailable"));
            var answer = await nh.Call("DoGetFingerprint", "sendGetFingerprintResult");
            Assert.False(answer.GetProperty("Status").GetBoolean());
            Assert.Equal(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.FingerprintScanner, ErrorCodeEnum.DeviceNotConnected), answer.GetProperty("FailureReason").GetString());
        }
    }
}
