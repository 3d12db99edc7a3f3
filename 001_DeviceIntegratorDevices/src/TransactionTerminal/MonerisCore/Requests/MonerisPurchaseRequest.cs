/*
 * Purchase request shape: the base fields, action PURCHASE, and a data.order object. The executor
 * fills the order with the order id and the total in minor currency units.
 */
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisCore.Requests
{
    public class MonerisPurchaseRequest : MonerisBaseRequest
    {
        [JsonProperty("data")]
        public MonerisPurchaseRequestData RequestData { get; set; }
        
        [JsonProperty("action")]
        public override string Action => "PURCHASE";
    }
    
    public class MonerisPurchaseRequestData
    {
        [JsonProperty("order")]
        public MonerisOrder Order { get; set; }
    }

    public class MonerisOrder
    {
        [JsonProperty("orderId")]
        public string OrderId { get; set; }
        
        [JsonProperty("totalAmount")]
        public long TotalAmount { get; set; }
    }
}
