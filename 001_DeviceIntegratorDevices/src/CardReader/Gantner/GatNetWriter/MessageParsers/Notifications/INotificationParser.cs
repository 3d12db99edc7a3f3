/*
 * Parses a raw message to an untyped object or to a requested type.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.MessageParsers.Notifications;

public interface INotificationParser
{
    object Parse(string message);
    TNotification Parse<TNotification>(string message);
}
