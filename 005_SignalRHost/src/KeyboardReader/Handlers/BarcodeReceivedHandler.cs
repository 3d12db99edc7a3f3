/*
 * Turns raw keyboard-scanner input into a barcode event broadcast to every SignalR client,
 * zero-padding short codes to a configured length. Errors are logged and swallowed, so the caller
 * never sees a failure.
 */
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.BarcodeReader;
using DeviceIntegrator.Devices.CardReader.Unicard;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using Microsoft.AspNetCore.SignalR;
using NLog;
using System;

namespace SignalRHost.KeyboardReader.Handlers
{
    [Dependency]
    public sealed class BarcodeReceivedHandler : IBarcodeReceivedHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IKeyboardBarcodeReaderSettings _settings;

        private readonly IUnicardReaderSettings _unicardReaderSettings;

        private readonly IHubContext _hubContext;

        public BarcodeReceivedHandler(IKeyboardBarcodeReaderSettings settings, IHubContext hubContext, IUnicardReaderSettings unicardReaderSettings)
        {
            _settings = settings;
            _hubContext = hubContext;
            _unicardReaderSettings = unicardReaderSettings;
        }

        public void Handle(KeyboardReaderNotification notification)
        {
            try
            {
                // A null input fails this check inside the try, so it is only logged.
                ContractValidation.IsNotNull(notification.Input, "Not able to process keyboard scanner input. Null value has been received.");

                string processed = notification.Input;
                string raw = processed;

                // The keyboard scanner length wins; zero means unset and falls back to the Unicard
                // decoded length. If both are zero, no padding happens.
                int barcodeLength = _settings.KeyboardScannerLengthDecoded;

                if (barcodeLength == 0)
                {
                    barcodeLength = _unicardReaderSettings.UnicardLengthDecoded;
                }

                // Only shorter input is padded; longer input is never trimmed.
                if (barcodeLength > processed.Length)
                {
                    processed = processed.PadLeft(barcodeLength, '0');
                }

                // When padding changed the input, both forms go out as "padded,raw", e.g. length 8
                // and input 12345 give 00012345,12345; unchanged input is sent once.
                string inputData = string.Equals(raw, processed, StringComparison.Ordinal) ? processed : processed + "," + raw;

                var args = new McuEventArgs<string>(inputData);
                _hubContext.Clients.All.SendAsync("sendBarcodeScan", args);

                Logger.Debug("Scanned barcode {0} has been sent to connected clients.", args.Barcode);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception occurred on handling the received barcode '{0}'", notification.Dump());
            }
        }
    }
}
