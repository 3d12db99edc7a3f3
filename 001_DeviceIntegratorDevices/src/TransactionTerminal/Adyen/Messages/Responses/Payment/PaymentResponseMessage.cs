/*
 * Message carrying a payment response.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Payment
{
    public class PaymentResponseMessage : AdyenMessage
    {
        /// <summary>
        /// Json.NET uses this parameterless constructor when reading replies; the other one passes
        /// the device model, serial number and sale id to the base.
        /// </summary>
        public PaymentResponseMessage()
        {
        }

        public PaymentResponseMessage(PaymentResponse response, string deviceModel, string serialNumber, string saleId)
            : base(deviceModel, serialNumber, saleId)
        {
            PaymentResponse = response;
        }
        
        public PaymentResponse PaymentResponse { get; set; }
    }
}
