/*
 * Async facade for the keyboard reader hub: it fetches the configuration, forwards notifications
 * and barcodes, and is disposable.
 */
using SignalRHost.KeyboardReader.Handlers;

namespace SignalRHost.KeyboardReader.Facade;

public interface IMagneticCardUtilityHubFacade : IDisposable
{
    Task<McuConfig> GetConfiguration();
    Task NotificationReceived(KeyboardReaderNotification notification);
    Task BarcodeReceived(KeyboardReaderNotification notification);
}
