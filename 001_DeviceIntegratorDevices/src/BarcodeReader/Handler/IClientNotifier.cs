/*
 * Contract for pushing a CardScanNotification out to clients.
 */
using DeviceIntegrator.Devices.BarcodeReader.Policy;

namespace DeviceIntegrator.Devices.BarcodeReader.Handler;

public interface IClientNotifier
{
    void Notify(CardScanNotification notification);
}
