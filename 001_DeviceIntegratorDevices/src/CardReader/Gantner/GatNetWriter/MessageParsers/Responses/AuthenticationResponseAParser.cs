/*
 * Accepts a message only when its Caption field is exactly "AuthenticationResponseA", compared
 * case-sensitively. It then deserializes the whole original JSON text into
 * AuthenticationResponseA, following the check-then-parse pair that ResponseParser relies on.
 */
using DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Messagaes.Responses;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.MessageParsers.Responses;

[Dependency]
public sealed class AuthenticationResponseAParser : IResponseMessageParser
{
    public bool CanParse(JObject message) => message[nameof(Messagaes.DirectConnectOutput.Caption)].Value<string>() == "AuthenticationResponseA";

    public object Parse(string message) => JsonConvert.DeserializeObject<AuthenticationResponseA>(message);
}
