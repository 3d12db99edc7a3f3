/*
 * Holds the terminal-side transaction data that payment and reversal replies return, read through
 * its transaction id.
 */
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Common
{
    public class PoiData
    {
        [JsonProperty("POITransactionID")]
        public PoiTransactionId PoiTransactionId { get; set; }
        public string TimeStamp { get; set; }
    }
}
