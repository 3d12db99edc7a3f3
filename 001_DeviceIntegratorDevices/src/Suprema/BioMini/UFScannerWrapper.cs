/*
 * Adapts an SDK scanner to IUFScanner. Fixed capture settings are applied once in the constructor,
 * and each call is forwarded unchanged.
 */
using Xperix;

namespace DeviceIntegrator.Devices.Suprema.BioMini
{
    public sealed class UFScannerWrapper : IUFScanner
    {
        private const int SupremaTemplateType = 2001;
        private readonly UFScanner _scanner;
        public UFScannerWrapper(UFScanner scanner, int maxTemplateSize = 1024)
        {
            _scanner = scanner;
            // Timeout, template size, core detection and template type are set on the SDK scanner
            // itself, so they hold for every later call.
            _scanner.Timeout = 5000;
            _scanner.TemplateSize = maxTemplateSize;
            _scanner.DetectCore = false;
            _scanner.nTemplateType = SupremaTemplateType;
        }

        public UFS_STATUS CaptureSingleImage() => _scanner.CaptureSingleImage();
        public UFS_STATUS ClearCaptureImageBuffer() => _scanner.ClearCaptureImageBuffer();
        public UFS_STATUS ExtractEx(int nBufferSize, byte[] template, out int templateSize, out int enrollQuality)
            => _scanner.ExtractEx(nBufferSize, template, out templateSize, out enrollQuality);
        /// <summary>
        /// Uses the SDK's static lookup; the wrapped scanner plays no part in it.
        /// </summary>
        public UFS_STATUS GetErrorString(UFS_STATUS res, out string errorString)
            => UFScanner.GetErrorString(res, out errorString);
    }
}
