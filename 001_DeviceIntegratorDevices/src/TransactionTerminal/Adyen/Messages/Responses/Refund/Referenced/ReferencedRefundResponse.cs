/*
 * Reversal reply carrying the common result and the terminal transaction data; RefundResult reads
 * success from Response and the payment number from PoiData.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Common;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Refund.Referenced;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Common;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.EventNotification;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.Refund.Referenced
{
    public class ReferencedRefundResponse : IAdyenResponse, IAdyenNotification
    {
        public Response Response { get; set; }

        [JsonProperty("POIData")]
        public PoiData PoiData { get; set; }
    }
}
