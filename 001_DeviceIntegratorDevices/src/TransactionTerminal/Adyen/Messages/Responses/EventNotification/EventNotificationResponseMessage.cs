/*
 * Message holding an event notification; ResponseValidator reads it from the request side of the
 * wrapper.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.EventNotification
{
    public class EventNotificationResponseMessage : AdyenMessage
    {
        public EventNotificationResponse EventNotification { get; set; }
    }
}
