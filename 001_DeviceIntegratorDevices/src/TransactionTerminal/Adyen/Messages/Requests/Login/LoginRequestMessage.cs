/*
 * Wraps any request in a Login-category message, taking the device model, serial number and
 * endpoint id from the transaction data handler; the body is stored as given.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.TransactionData;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Login
{
    public class LoginRequestMessage : AdyenMessage
    {
        public LoginRequestMessage(IAdyenRequest request, ITransactionDataHandler handler) 
            : base(handler.DeviceModel, handler.TerminalSerialNumber, handler.StationContext.EndpointId.ToString(), MessageCategoryEnum.Login)
        {
            LoginRequest = request;
        }

        public IAdyenRequest LoginRequest { get; }
    }
}
