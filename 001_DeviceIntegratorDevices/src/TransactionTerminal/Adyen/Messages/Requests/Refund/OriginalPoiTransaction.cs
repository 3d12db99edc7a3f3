/*
 * Points at the terminal transaction being reversed; because it reuses SaleTransactionId, the
 * timestamp it carries is the time this object is built, not the original's.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Common;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Refund
{
    public class OriginalPoiTransaction
    {
        public OriginalPoiTransaction(string transactionId)
        {
            PoiTransactionId = new SaleTransactionId(transactionId);
        }

        [JsonProperty("POITransactionID")]
        public SaleTransactionId PoiTransactionId { get; }
    }
}
