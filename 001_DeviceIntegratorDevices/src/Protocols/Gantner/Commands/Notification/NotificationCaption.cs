/*
 * Notification name strings grouped by device; the card reader group holds card detection.
 */
namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Notification;
public static class NotificationCaption
{
    public static class CardReader
    {
        public const string CardDetected = "CR_CardDetectedNotification";
    }
}
