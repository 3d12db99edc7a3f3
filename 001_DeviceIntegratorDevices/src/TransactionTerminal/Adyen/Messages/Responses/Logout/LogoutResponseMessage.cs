/*
 * Message carrying a logout response, unwrapped by ResponseDeserializer for an AydenLogoutRequest.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Logout
{
    public class LogoutResponseMessage : AdyenMessage
    {
        public LogoutResponse LogoutResponse { get; set; }
    }
}
