/*
 * Wraps a payment request in a message built with the three-argument base constructor, so no
 * message category is passed, as with the unreferenced refund message.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.TransactionData;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Payment
{
    public class PaymentRequestMessage : AdyenMessage
    {
        public PaymentRequestMessage(IAdyenRequest request, ITransactionDataHandler handler)
            : base(handler.DeviceModel, handler.TerminalSerialNumber, handler.StationContext.EndpointId.ToString())
        {
            PaymentRequest = request;
        }

        public IAdyenRequest PaymentRequest { get; }
    }
}
