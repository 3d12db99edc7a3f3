/*
 * Wraps a referenced refund in a Reversal-category message, with a header taken from the handler's
 * device model, serial number and endpoint id; the reply side is read from ReversalResponse.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.TransactionData;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Refund.Referenced
{
    public class ReferencedRefundRequestMessage : AdyenMessage
    {
        public ReferencedRefundRequestMessage(IAdyenRequest request, ITransactionDataHandler handler)
            : base(handler.DeviceModel, handler.TerminalSerialNumber, handler.StationContext.EndpointId.ToString(), MessageCategoryEnum.Reversal)
        {
            ReversalRequest = request;
        }

        public IAdyenRequest ReversalRequest { get; }
    }
}
