/*
 * Recognises card detected notifications when the JSON Caption field exactly equals
 * "NW_CardDetectedNotification". It then deserialises the whole raw string with Json.NET into
 * NetWriterCardDetectedNotification. CanParse receives the already parsed object while Parse
 * receives the original text, so the message is parsed twice.
 */
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Notifications;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.MessageParsers.Notifications
{
    [Dependency]
    public sealed class NetWriterCardDetectedNotificationParser : INotificationMessageParser
    {
        public bool CanParse(JObject message)
        {
            return message["Caption"].Value<string>() == "NW_CardDetectedNotification";
        }

        public object Parse(string message)
        {
            return JsonConvert.DeserializeObject<NetWriterCardDetectedNotification>(message);
        }
    }
}
