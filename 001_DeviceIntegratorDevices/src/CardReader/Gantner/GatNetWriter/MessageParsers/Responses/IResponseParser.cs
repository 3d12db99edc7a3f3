/*
 * Parses a raw response to an untyped object or to a requested type.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.MessageParsers.Responses;

public interface IResponseParser
{
    object Parse(string message);
    TNotification Parse<TNotification>(string message);
}
