/*
 * Wraps a request in a message with no category, taking the device model, serial number and sale
 * id directly instead of from a transaction data handler.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Refund.Unreferenced
{
    public class UnreferencedRefundRequestMessage : AdyenMessage
    {
        public UnreferencedRefundRequestMessage(IAdyenRequest request, string deviceModel, string serialNumber, string saleId)
            : base(deviceModel, serialNumber, saleId)
        {
            PaymentRequest = request;
        }

        public IAdyenRequest PaymentRequest { get; }
    }
}
