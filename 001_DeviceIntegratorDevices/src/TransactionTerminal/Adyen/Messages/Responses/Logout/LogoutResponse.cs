/*
 * Logout reply with only the common result block; Response.IsValid tells whether it succeeded.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Common;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.EventNotification;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Logout
{
    public class LogoutResponse : IAdyenResponse, IAdyenNotification
    {
        public Response Response { get; set; }
    }
}
