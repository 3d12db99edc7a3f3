/*
 * Terminal transaction identifier and its timestamp, both kept as raw strings from the reply JSON.
 */
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.Common
{
    public class PoiTransactionId
    {
        [JsonProperty("TransactionID")]
        public string TransactionId { get; set; }
        public string TimeStamp { get; set; }
    }
}
