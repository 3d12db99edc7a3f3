/*
 * Message carrying a login response; ResponseDeserializer returns its LoginResponse for an
 * AydenLoginRequest.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Login
{
    public class LoginResponseMessage : AdyenMessage
    {
        public LoginResponseMessage()
        {
        }

        public LoginResponse LoginResponse { get; set; }
    }
}
