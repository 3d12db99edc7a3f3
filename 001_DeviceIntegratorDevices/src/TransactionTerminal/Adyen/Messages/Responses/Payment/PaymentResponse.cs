/*
 * Payment reply: the result, the terminal transaction data and the payment result;
 * TransactionResult reads its payment number, collected amount and card data from these.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Common;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Common;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.EventNotification;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Payment
{
    public class PaymentResponse : IAdyenResponse, IAdyenNotification
    {
        [JsonProperty("POIData")]
        public PoiData PoiData { get; set; }

        public Response Response { get; set; }
        public PaymentResult PaymentResult { get; set; }
    }
}
