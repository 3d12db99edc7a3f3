/*
 * Reports a device model's status and error message as a notification.
 */
namespace DeviceIntegrator.Devices.CardSupplier;

public interface ICardSupplierStatusNotifier
{
    void SendNotification(string deviceModel, string deviceStatus, string errorMessage);
}
