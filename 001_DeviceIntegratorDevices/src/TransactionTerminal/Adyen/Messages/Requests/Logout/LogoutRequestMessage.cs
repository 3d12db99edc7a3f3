/*
 * Wraps a request in a Logout-category message with a header built from the handler's device
 * model, serial number and endpoint id; unlike the login message, its body property is settable.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.TransactionData;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Logout
{
    public class LogoutRequestMessage : AdyenMessage
    {
        public LogoutRequestMessage(IAdyenRequest request, ITransactionDataHandler handler) 
            : base(handler.DeviceModel, handler.TerminalSerialNumber, handler.StationContext.EndpointId.ToString(), MessageCategoryEnum.Logout)
        {
            LogoutRequest = request;
        }

        public IAdyenRequest LogoutRequest { get; set; }
    }
}
