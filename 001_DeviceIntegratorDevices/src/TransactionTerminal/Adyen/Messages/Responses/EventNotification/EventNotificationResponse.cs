/*
 * Event notification that the terminal sends in place of a normal reply; ResponseValidator uses
 * its EventDetails as the error text.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Wrappers;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.EventNotification
{
    public class EventNotificationResponse : IAdyenNotification
    {
        public string RejectedMessage { get; set; }
        public string EventToNotify { get; set; }
        public string TimeStamp { get; set; }
        public string EventDetails { get; set; }
    }
}
