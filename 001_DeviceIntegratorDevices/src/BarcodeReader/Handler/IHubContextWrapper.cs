/*
 * Contract that sends clients either an encrypted credit card string or a CardScanNotification.
 */
using DeviceIntegrator.Devices.BarcodeReader.Policy;

namespace DeviceIntegrator.Devices.BarcodeReader.Handler;

public interface IHubContextWrapper
{
    void NotifyCreditCardScanNotification(string encrypted);
    void NotifyCardScanNotification(CardScanNotification notification);
}
