/*
 * CanParse checks an already parsed JObject, while Parse takes the raw text.
 */
using Newtonsoft.Json.Linq;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.MessageParsers.Notifications;

public interface INotificationMessageParser
{
    bool CanParse(JObject message);

    object Parse(string message);
}
