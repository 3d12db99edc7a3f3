/*
 * Builds the sale-side data block; the constructor creates a new SaleTransactionId, so its
 * timestamp is taken at construction.
 */
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Common
{
    public class SaleData
    {
        public SaleData(string transactionId)
        {
            SaleTransactionId = new SaleTransactionId(transactionId);
        }

        [JsonProperty("SaleTransactionID")]
        public SaleTransactionId SaleTransactionId { get; }
    }
}
