/*
 * Message carrying a reversal reply, unwrapped by ResponseDeserializer for a
 * ReferencedRefundRequest.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Refund.Referenced
{
    public class ReferencedRefundResponseMessage : AdyenMessage
    {
        public ReferencedRefundResponse ReversalResponse { get; set; }
    }
}
