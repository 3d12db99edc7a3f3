/*
 * Hands a raw notification string to the first injected message parser that claims it. The string
 * is parsed once into a JObject for the CanParse checks, which run in the order of the injected
 * sequence, so when two parsers match, the earlier one wins. If no parser matches, the result is
 * null. The generic overload casts that result, so a notification of another type throws
 * InvalidCastException.
 */
using System.Collections.Generic;
using System.Linq;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Newtonsoft.Json.Linq;

namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.MessageParsers.Notifications
{
    [Dependency]
    public sealed class NotificationParser : INotificationParser
    {
        private readonly IEnumerable<INotificationMessageParser> _messageParsers;

        public NotificationParser(IEnumerable<INotificationMessageParser> messageParsers)
        {
            _messageParsers = messageParsers;
        }

        public object Parse(string message)
        {
            JObject parsedMessage = JObject.Parse(message);
            return _messageParsers.FirstOrDefault(parser => parser.CanParse(parsedMessage))?.Parse(message);
        }

        public TNotification Parse<TNotification>(string message)
        {
            return (TNotification)Parse(message);
        }
    }
}
