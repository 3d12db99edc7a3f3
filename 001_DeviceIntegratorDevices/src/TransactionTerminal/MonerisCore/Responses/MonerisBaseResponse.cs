/*
 * Fields common to every Moneris Core reply. The communicator reads only Completed to decide
 * whether to keep reading. The result class reads the status, the transaction id and Completed.
 */
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisCore.Responses
{
    public class MonerisBaseResponse
    {
        [JsonProperty("requestId")]
        public string RequestId { get; set; }
        
        [JsonProperty("transactionId")]
        public string TransactionId { get; set; }
        
        [JsonProperty("responseTimestamp")]
        public string Timestamp { get; set; }
        
        [JsonProperty("status")]
        public string StatusCode { get; set; }
        
        [JsonProperty("statusDesc")]
        public string StatusDescription { get; set; }
        
        [JsonProperty("completed")]
        public bool Completed { get; set; }
    }
}
