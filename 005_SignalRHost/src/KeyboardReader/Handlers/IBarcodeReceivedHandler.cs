/*
 * Handler contract that consumes a keyboard reader barcode notification and returns nothing.
 */
namespace SignalRHost.KeyboardReader.Handlers;

public interface IBarcodeReceivedHandler
{
    void Handle(KeyboardReaderNotification notification);
}
