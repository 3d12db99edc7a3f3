/*
 * Contract for reacting to a ReaderNotification from a reader.
 */
namespace DeviceIntegrator.Devices.BarcodeReader.Handler;

public interface IReaderNotificationReceivedHandler
{
    void Handle(ReaderNotification notification);
}
