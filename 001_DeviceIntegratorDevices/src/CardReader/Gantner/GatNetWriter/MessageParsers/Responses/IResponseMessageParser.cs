/*
 * Response parser: CanParse checks a parsed JObject, and Parse takes the raw text.
 */
using Newtonsoft.Json.Linq;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.MessageParsers.Responses;

public interface IResponseMessageParser
{
    bool CanParse(JObject message);

    object Parse(string message);
}
