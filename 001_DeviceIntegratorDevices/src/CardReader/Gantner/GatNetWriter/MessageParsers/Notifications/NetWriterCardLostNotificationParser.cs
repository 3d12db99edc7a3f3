/*
 * Recognises card lost notifications when the Caption exactly equals "NW_CardLostNotification". It
 * then deserialises the raw string with Json.NET into NetWriterCardLostNotification, which holds
 * only the shared base fields.
 */
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Notifications;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.MessageParsers.Notifications
{
    [Dependency]
    public sealed class NetWriterCardLostNotificationParser : INotificationMessageParser
    {
        public bool CanParse(JObject message)
        {
            return message["Caption"].Value<string>() == "NW_CardLostNotification";
        }

        public object Parse(string message)
        {
            return JsonConvert.DeserializeObject<NetWriterCardLostNotification>(message);
        }
    }
}
