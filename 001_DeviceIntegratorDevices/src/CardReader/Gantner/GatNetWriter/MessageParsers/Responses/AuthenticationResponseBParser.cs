/*
 * Accepts a message only when its Caption field is exactly "AuthenticationResponseB", compared
 * case-sensitively. It then deserializes the whole original JSON text into
 * AuthenticationResponseB, the type that the reader's authentication step inspects.
 */
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.MessageParsers.Responses;

[Dependency]
public sealed class AuthenticationResponseBParser : IResponseMessageParser
{
    public bool CanParse(JObject message) => message[nameof(Messagaes.DirectConnectOutput.Caption)].Value<string>() == "AuthenticationResponseB";

    public object Parse(string message) => JsonConvert.DeserializeObject<AuthenticationResponseB>(message);
}
