/*
 * Adapts the SDK scanner manager to IUFScannerManager. GetScanner wraps a new UFScannerWrapper
 * around the scanner at the given index on each call.
 */
using Xperix;

namespace DeviceIntegrator.Devices.Suprema.BioMini
{
    public sealed class UFScannerManagerWrapper : IUFScannerManager
    {
        private readonly UFScannerManager _scannerManager;

        public UFScannerManagerWrapper(UFScannerManager scannerManager)
        {
            _scannerManager = scannerManager;
        }

        public int ScannersCount => _scannerManager.Scanners.Count;

        public IUFScanner GetScanner(int index = 0, int maxTemplateSize = 1024)
            => new UFScannerWrapper(_scannerManager.Scanners[index], maxTemplateSize);

        public void Init() => _scannerManager.Init();

        /// <summary>
        /// UnInit maps to the SDK's Uninit spelling.
        /// </summary>
        public void UnInit() => _scannerManager.Uninit();
    }
}
