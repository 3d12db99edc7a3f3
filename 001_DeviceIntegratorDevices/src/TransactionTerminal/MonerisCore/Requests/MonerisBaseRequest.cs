/*
 * Common JSON fields of every Moneris Core request, mapped to their wire names by Newtonsoft
 * attributes. Derived classes supply Action by overriding it. ApiVersion is fixed at 1.0 and is
 * written on serialization although it has no setter.
 */
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisCore.Requests
{
    public abstract class MonerisBaseRequest
    {
        [JsonProperty("ecrId")]
        public string CashRegisterId { get; set; }
        
        [JsonProperty("merchantId")]
        public string MerchantId { get; set; }
        
        [JsonProperty("configCode")]
        public string ConfigurationCode { get; set; }
        
        [JsonProperty("terminalId")]
        public string TerminalId { get; set; }
        
        [JsonProperty("requestId")]
        public string RequestId { get; set; }
        
        [JsonProperty("idempotencyKey")]
        public string IdempotencyKey { get; set; }
        
        [JsonProperty("transactionId")]
        public string TransactionId { get; set; }
        
        [JsonProperty("requestTimestamp")]
        public string Timestamp { get; set; }

        [JsonProperty("action")]
        public virtual string Action { get; }
        
        [JsonProperty("apiVersion")]
        public string ApiVersion { get; }= "1.0";
    }
}
