using System;
using System.IO;
using System.Linq;
using DeviceIntegrator.Devices.Biometric;
using DeviceIntegrator.Devices.Suprema.BioMini;
using Xunit;

namespace DeviceIntegrator.Tests.Peripherals
{
    public class FingerprintReaderTests
    {
        [Theory]
        [InlineData(null, FingerprintOperationStatus.ReaderNotDetected)]
        [InlineData("missing", FingerprintOperationStatus.DeviceError)]
        [InlineData("flat", FingerprintOperationStatus.InsufficientQuality)]
        [InlineData("ridges", FingerprintOperationStatus.Ok)]
        public void GetFingerprint_MapsScannerOutcomeToStatus(string image, FingerprintOperationStatus expected)
        {
            // A unique name keeps runs in parallel processes from sharing an image.
            var path = Path.Combine(Path.GetTempPath(), $"xperix-{Guid.NewGuid():N}.pgm");
            // The image is 64 by 64 pixels. "ridges" are diagonal stripes of 4 dark then 4 light
            // pixels; every other image is flat mid-grey.
            var pixels = Enumerable.Range(0, 64 * 64).Select(i => image == "ridges" ? (byte)((i % 64 + i / 64) % 8 < 4 ? 30 : 220) : (byte)128).ToArray();
            if (image is "flat" or "ridges")
            {
                // This is a binary PGM: the P5 header with width, height and max value, then the
                // raw pixels.
                File.WriteAllBytes(path, "P5\n64 64\n255\n"u8.ToArray().Concat(pixels).ToArray());
            }
            // No variable means no reader. A path to a file that does not exist means a device
            // error.
            Environment.SetEnvironmentVariable("XPERIX_STANDIN_IMAGE", image == null ? null : path);
            try
            {
                var result = new SupremaBioMiniReader(new UFScannerManagerFactory()).GetFingerprint();

                Assert.Equal(expected, result.FingerprintOperationStatus);
                Assert.Equal(expected == FingerprintOperationStatus.Ok, result.Fingerprint?.Length > 0);
                if (expected == FingerprintOperationStatus.Ok)
                {
                    // An accepted print has quality 40 or more and a template under 1024 bytes.
                    Assert.True(result.FingerprintQuality >= 40 && result.Fingerprint.Length < 1024);
                }
            }
            finally
            {
                // The variable is cleared so later tests start with no reader. File.Delete does
                // not throw when the file was never written.
                Environment.SetEnvironmentVariable("XPERIX_STANDIN_IMAGE", null);
                File.Delete(path);
            }
        }
    }
}
