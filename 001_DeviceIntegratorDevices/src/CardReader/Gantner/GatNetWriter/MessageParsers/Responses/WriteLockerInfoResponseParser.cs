/*
 * Recognises write locker info responses when the Caption exactly equals
 * "NW_WriteLockerInfoResponse". It deserialises the raw string with Json.NET into
 * WriteLockerInfoResponse, including its RequestStatus and result payload.
 */
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.MessageParsers.Responses
{
    [Dependency]
    public sealed class WriteLockerInfoResponseParser : IResponseMessageParser
    {
        public bool CanParse(JObject message)
        {
            return message["Caption"].Value<string>() == "NW_WriteLockerInfoResponse";
        }

        public object Parse(string message)
        {
            return JsonConvert.DeserializeObject<WriteLockerInfoResponse>(message);
        }
    }
}
