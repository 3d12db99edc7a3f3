/*
 * Handler contract that consumes a keyboard reader notification synchronously and returns no
 * result.
 */
namespace SignalRHost.KeyboardReader.Handlers;

public interface INotificationReceivedHandler
{
    void Handle(KeyboardReaderNotification notification);
}
