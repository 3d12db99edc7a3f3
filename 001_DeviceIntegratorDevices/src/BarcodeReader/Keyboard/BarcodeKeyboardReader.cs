/*
 * Device entry for a keyboard-style barcode scanner, whose lifetime starts and stops the
 * magnetic-card utility process manager. Initialize starts the manager with the application-exit
 * cancellation token and returns true at once, without waiting for the start to finish. Dispose
 * does not return until the manager's asynchronous disposal has been run through AsyncHelper.
 */
using Quaratro.Common;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Devices;
using NLog;
using System;
using System.Threading.Tasks;
using Quaratro.Common.Devices;

namespace DeviceIntegrator.Devices.BarcodeReader.Keyboard
{
    [Device(DeviceKind.BarcodeComReader, "BarcodeKeyboardReader", "Keyboard scanner", typeof(IBarcodeReaderSettings), typeof(IKeyboardBarcodeReaderSettings))]
    public class BarcodeKeyboardReader : IBarcodeReader, IKeyboardReader
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IBarcodeReaderSettings _barcodeReaderSettings;
        private readonly IApplicationExitCancellationTokenManager _applicationExitCancellationTokenManager;
        private readonly IMagneticCardUtilityProcessManager _magneticCardUtilityProcessManager;

        public BarcodeKeyboardReader(
            IBarcodeReaderSettings barcodeReaderSettings,
            IApplicationExitCancellationTokenManager applicationExitCancellationTokenManager,
            IMagneticCardUtilityProcessManager magneticCardUtilityProcessManager)
        {
            _barcodeReaderSettings = barcodeReaderSettings;
            _applicationExitCancellationTokenManager = applicationExitCancellationTokenManager;
            _magneticCardUtilityProcessManager = magneticCardUtilityProcessManager;
        }

        public bool Initialize()
        {
            Logger.Info("Initializing the barcode keyboard scanner");
            // The task is discarded with _, so Initialize reports true however the start ends. The
            // token from the exit manager is what ties the start to application shutdown.
            _ = _magneticCardUtilityProcessManager.StartAsync(_applicationExitCancellationTokenManager.GetCancellationToken());

            return true;
        }

        public void Dispose()
        {
            Logger.Info("Disposing the barcode keyboard scanner");

            // Dispose is synchronous, so the asynchronous disposal is handed to
            // AsyncHelper.RunSync instead of being awaited.
            AsyncHelper.RunSync(async Task () => await _magneticCardUtilityProcessManager.DisposeAsync());
        }
    }
}
