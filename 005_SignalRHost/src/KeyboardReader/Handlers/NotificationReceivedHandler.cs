/*
 * Passes keyboard card-reader input to the shared reader notification handler after zero-padding
 * it to the configured length; any failure is logged and swallowed.
 */
using DeviceIntegrator.Devices.BarcodeReader;
using DeviceIntegrator.Devices.BarcodeReader.Handler;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;
using System;

namespace SignalRHost.KeyboardReader.Handlers
{
    [Dependency]
    public sealed class NotificationReceivedHandler : INotificationReceivedHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IKeyboardBarcodeReaderSettings _settings;

        private readonly IReaderNotificationReceivedHandler _readerHandler;

        public NotificationReceivedHandler(IKeyboardBarcodeReaderSettings settings, IReaderNotificationReceivedHandler readerHandler)
        {
            _settings = settings;
            _readerHandler = readerHandler;
        }

        public void Handle(KeyboardReaderNotification notification)
        {
            try
            {
                // Both checks sit inside the try, so anything they throw is logged rather than
                // surfaced to the caller.
                ContractValidation.IsNotNull(notification, "Not able to process keyboard scanner input. Null has been received.");
                ContractValidation.Strings.IsNotEmpty(notification.Input, "Not able to process keyboard scanner input. Null has been received.");

                string inputData = notification.Input;

                // Unlike the barcode handler, there is no fallback to the Unicard length: zero
                // leaves the input unpadded. Example: length 6 and input 1234 give 001234.
                int barcodeLength = _settings.KeyboardScannerLengthDecoded;
                
                if(barcodeLength > inputData.Length)
                {
                    inputData = inputData.PadLeft(barcodeLength, '0');
                }

                // Only the padded value is forwarded, not the raw input.
                _readerHandler.Handle(new ReaderNotification(inputData));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "NotificationReceivedHandler.Handle.");
            }
        }
    }
}
