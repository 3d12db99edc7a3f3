/*
 * SignalR entry point for the keyboard card-reader utility: clients fetch its configuration and
 * report card reads and barcode scans, each forwarded to its own handler.
 */
using Microsoft.AspNetCore.SignalR;
using SignalRHost.KeyboardReader.Facade;
using SignalRHost.KeyboardReader.Handlers;
using System.Threading.Tasks;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace SignalRHost.KeyboardReader
{
    [Dependency]
    public class MagneticCardUtilityHub : Hub, IMagneticCardUtilityHubFacade
    {
        private readonly IGetConfigurationHandler _getConfigHandler;

        private readonly INotificationReceivedHandler _cardScannedHandler;

        private readonly IBarcodeReceivedHandler _barcodeReceivedHandler;

        public MagneticCardUtilityHub(
            IGetConfigurationHandler getConfigHandler,
            INotificationReceivedHandler cardScannedHandler,
            IBarcodeReceivedHandler barcodeReceivedHandler)
        {
            _getConfigHandler = getConfigHandler;
            _cardScannedHandler = cardScannedHandler;
            _barcodeReceivedHandler = barcodeReceivedHandler;
        }
        /// <summary>
        /// Each method yields first, so the synchronous handler runs as a continuation after the
        /// hub call has handed back a task.
        /// </summary>
        public async Task<McuConfig> GetConfiguration()
        {
            await Task.Yield();
            return _getConfigHandler.Handle();
        }

        /// <summary>
        /// The handlers here log and swallow exceptions raised in their try blocks, so clients get
        /// a completed task even when processing fails.
        /// </summary>
        public async Task NotificationReceived(KeyboardReaderNotification notification)
        {
            await Task.Yield();
            _cardScannedHandler.Handle(notification);
        }

        public async Task BarcodeReceived(KeyboardReaderNotification notification)
        {
            await Task.Yield();
            _barcodeReceivedHandler.Handle(notification);
        }
    }
}
