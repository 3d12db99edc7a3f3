/*
 * Accepts a message only when its Caption field is exactly "DC_QuickRemoveDeviceResponse",
 * compared case-sensitively. It then deserializes the whole original JSON text into
 * QuickRemoveDeviceResponse, the response type paired with the device-removal request sent during
 * reader disposal.
 */
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.MessageParsers.Responses;

[Dependency]
public sealed class QuickRemoveDeviceResponseParser : IResponseMessageParser
{
    public bool CanParse(JObject message)
    {
        return message[nameof(Messagaes.DirectConnectOutput.Caption)].Value<string>() == "DC_QuickRemoveDeviceResponse";
    }

    public object Parse(string message)
    {
        return JsonConvert.DeserializeObject<QuickRemoveDeviceResponse>(message);
    }
}
