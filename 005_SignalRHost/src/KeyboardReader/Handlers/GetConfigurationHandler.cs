/*
 * Builds the keyboard card reader's runtime configuration from settings, with a fixed disabled
 * fallback if reading them throws. McuConfig is the immutable result handed back to clients.
 */
using DeviceIntegrator.Devices.BarcodeReader;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using System;

namespace SignalRHost.KeyboardReader.Handlers
{
    [Dependency]
    public sealed class GetConfigurationHandler : IGetConfigurationHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IKeyboardBarcodeReaderSettings _settings;

        private readonly IBarcodeReaderSettings _barcodeReaderSettings;

        public GetConfigurationHandler(IKeyboardBarcodeReaderSettings settings, IBarcodeReaderSettings barcodeReaderSettings)
        {
            _settings = settings;
            _barcodeReaderSettings = barcodeReaderSettings;
        }

        public McuConfig Handle()
        {
            try
            {
                // Enabled only when the selected barcode reader is "BarcodeKeyboardReader"
                // (case-insensitive), both prefix and suffix are non-blank and the per-character
                // read duration is positive; failing any one check disables the reader.
                var isEnabled = string.Equals("BarcodeKeyboardReader",
                    _barcodeReaderSettings.BarcodeReaderSelected, StringComparison.InvariantCultureIgnoreCase) &&
                                    !string.IsNullOrWhiteSpace(_settings.KeyboardScannerPrefix) &&
                                    !string.IsNullOrWhiteSpace(_settings.KeyboardScannerSufix) &&
                                    _settings.SingleCharacterReadDurationMs > 0;

                // Prefix, suffix and duration are passed through even when the reader is disabled,
                // and the barcode flag comes straight from settings, independent of the enabled
                // check.
                return new McuConfig(isEnabled,
                                     _settings.KeyboardCardReaderPropagatesBarcodeScans,
                                     _settings.KeyboardScannerPrefix,
                                     _settings.KeyboardScannerSufix,
                                    _settings.SingleCharacterReadDurationMs);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception occured on getting MagneticCardUtility app configuration.");
                // Fallback values match the McuConfig constructor defaults: disabled, barcodes
                // off, empty prefix and suffix, 50 ms per character.
                return new McuConfig(false, false, string.Empty, string.Empty, 50);
            }
        }
    }

    /// <summary>
    /// Immutable settings snapshot; every property is set once in the constructor.
    /// </summary>
    public sealed class McuConfig
    {
        public McuConfig(bool isEnabled = false,
                                         bool isBarcodeEnabled = false,
                                            string prefix = "",
                                            string sufix = "",
                                            int singleCharacterReadDurationMs = 50)
        {
            IsEnabled = isEnabled;
            IsBarcodeEnabled = isBarcodeEnabled;
            Prefix = prefix;
            Sufix = sufix;
            SingleCharacterReadDurationMs = singleCharacterReadDurationMs;
        }

        public bool IsEnabled { get; }

        public bool IsBarcodeEnabled { get; }

        public string Prefix { get; }

        public string Sufix { get; }

        public int SingleCharacterReadDurationMs { get; }
    }
}
