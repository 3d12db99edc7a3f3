/*
 * Captures one fingerprint per call. A fresh scanner manager is created and initialized, and the
 * first scanner clears its buffer, captures an image and extracts a template. The manager is
 * uninitialized on every exit path. Any SDK status other than UFS_OK becomes a DeviceError
 * carrying the SDK's message, and a quality below the threshold becomes InsufficientQuality. On
 * success, the template is returned trimmed to its real length.
 */
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Devices.Biometric;
using Quaratro.Common.Devices;
using System;
using DeviceIntegrator.Infrastructure.Devices;
using NLog;
using Xperix;

namespace DeviceIntegrator.Devices.Suprema.BioMini
{
    [Device(DeviceKind.FingerprintReader, "SupremaBioMiniReader", "SupremaBioMiniReader", typeof(IFingerprintReaderSettings))]
    public class SupremaBioMiniReader : IFingerprintReader
    {
        /// <summary>
        /// Buffer size handed to extraction. It equals the template size the scanner wrapper is
        /// configured with by default.
        /// </summary>
        private const int MaxTemplateSize = 1024;
        /// <summary>
        /// Minimum enroll quality: a score of 40 passes, while 39 is rejected as
        /// InsufficientQuality with the score reported.
        /// </summary>
        private const int QualityThreshold = 40;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IUFScannerManagerFactory _scannerManagerFactory;

        public SupremaBioMiniReader(IUFScannerManagerFactory scannerManagerFactory)
        {
            _scannerManagerFactory = scannerManagerFactory;
        }

        public FingerprintDto GetFingerprint()
        {
            Logger.Info("Initializing reader...");
            // No state is kept between calls, so each capture pays for a full Init and UnInit.
            var scannerManager = _scannerManagerFactory.Create();
            scannerManager.Init();
            Logger.Info("Reader has been initialized.");
            // This return happens before the try block, so UnInit is called here directly.
            if (scannerManager.ScannersCount == 0)
            {
                Logger.Warn("Reader has not been found. Can't get fingerprint for the device.");
                scannerManager.UnInit();
                return new FingerprintDto() { FingerprintOperationStatus = FingerprintOperationStatus.ReaderNotDetected };
            }

            try
            {
                Logger.Info("Reader has been found: {0}", scannerManager.ScannersCount);
                var scanner = scannerManager.GetScanner();
                var template = new byte[MaxTemplateSize];
                var status = scanner.ClearCaptureImageBuffer(); // just in case, clear image buffer before doing capture. 
                if (status != UFS_STATUS.UFS_OK)
                {
                    var errorMessage = GetErrorMessage(status, scanner);
                    return new FingerprintDto() { FingerprintOperationStatus = FingerprintOperationStatus.DeviceError, ErrorMessageFromDevice = errorMessage };
                }

                // Performs a single capture. A failed status returns DeviceError before extraction
                // is attempted.
                status = scanner.CaptureSingleImage();
                if (status != UFS_STATUS.UFS_OK)
                {
                    var errorMessage = GetErrorMessage(status, scanner);
                    return new FingerprintDto() { FingerprintOperationStatus = FingerprintOperationStatus.DeviceError, ErrorMessageFromDevice = errorMessage };
                }

                // Fills the fixed buffer and reports the used length and a quality score.
                status = scanner.ExtractEx(MaxTemplateSize, template, out var templateSize, out int enrollQuality);
                if (status != UFS_STATUS.UFS_OK)
                {
                    var errorMessage = GetErrorMessage(status, scanner);
                    return new FingerprintDto() { FingerprintOperationStatus = FingerprintOperationStatus.DeviceError, ErrorMessageFromDevice = errorMessage };
                }

                if (enrollQuality < QualityThreshold)
                {
                    Logger.Info("Fingerprint's quality is insufficient: {0}", enrollQuality);
                    return new FingerprintDto() { FingerprintOperationStatus = FingerprintOperationStatus.InsufficientQuality, FingerprintQuality = enrollQuality };
                }

                // Example: a 384-byte template is copied out of the 1024-byte buffer, so callers
                // never see the unused tail.
                var fingerprint = new byte[templateSize];
                Array.Copy(template, fingerprint, templateSize);
                return new FingerprintDto() { FingerprintOperationStatus = FingerprintOperationStatus.Ok, FingerprintQuality = enrollQuality, Fingerprint = fingerprint };
            }
            finally
            {
                // Runs for every return inside the try, including all of the error results.
                scannerManager.UnInit();
            }
        }

        /// <summary>
        /// Looks up the SDK text for a status and logs it at error level before returning it.
        /// </summary>
        private static string GetErrorMessage(UFS_STATUS status, IUFScanner scanner)
        {
            scanner.GetErrorString(status, out string errorMessage);
            Logger.Error("Error from the reader: {0}", errorMessage);
            return errorMessage;
        }

        /// <summary>
        /// Nothing to release, because the manager lives only within GetFingerprint.
        /// </summary>
        public void Dispose()
        {
        }

        public bool Initialize() => true;
    }
}
