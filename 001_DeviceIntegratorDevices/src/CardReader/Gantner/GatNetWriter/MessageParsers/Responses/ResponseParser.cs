/*
 * Parses the text into a JObject once and asks each message parser in enumeration order. The first
 * parser whose CanParse is true deserializes the raw string. If no parser matches, the result is
 * null, and invalid JSON makes JObject.Parse throw.
 */
using System.Collections.Generic;
using System.Linq;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Newtonsoft.Json.Linq;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.MessageParsers.Responses;

[Dependency]
public sealed class ResponseParser : IResponseParser
{
    private readonly IEnumerable<IResponseMessageParser> _messageParsers;

    public ResponseParser(IEnumerable<IResponseMessageParser> messageParsers)
    {
        _messageParsers = messageParsers;
    }

    public object Parse(string message)
    {
        var messageAsObject = JObject.Parse(message);
        var messageParser = _messageParsers
            .FirstOrDefault(x => x.CanParse(messageAsObject));

        return messageParser?.Parse(message);
    }

    /// <summary>
    /// A result of the wrong type throws InvalidCastException, and a null result with a value type
    /// throws NullReferenceException.
    /// </summary>
    public TNotification Parse<TNotification>(string message)
    {
        return (TNotification)Parse(message);
    }
}
