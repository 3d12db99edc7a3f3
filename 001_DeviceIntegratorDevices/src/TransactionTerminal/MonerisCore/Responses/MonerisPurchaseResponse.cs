/*
 * Purchase reply shape: the base fields plus data.payment, which holds the approved amount, the
 * tender type and the card details. A missing JSON object leaves Data, Payment or Card null, and
 * the result class checks for each before use.
 */
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisCore.Responses
{
    public class MonerisPurchaseResponse : MonerisBaseResponse
    {
        [JsonProperty("data")]
        public MonerisPurchaseResponseData Data { get; set; }
    }

    public class MonerisPurchaseResponseData
    {
        [JsonProperty("payment")]
        public MonerisPayment Payment { get; set; }
    }
    
    public class MonerisPayment
    {
        /// <summary>
        /// A missing approvedAmount deserializes as 0 rather than null, because this is a long. The
        /// result class treats the value as minor units and divides by 100.
        /// </summary>
        [JsonProperty("approvedAmount")]
        public long ApprovedAmount { get; set; }
        
        [JsonProperty("tenderType")]
        public string TenderType { get; set; }
        
        [JsonProperty("card")]
        public MonerisCard Card { get; set; }
    }

    public class MonerisCard
    {
        [JsonProperty("cardType")]
        public string CardType { get; set; }
        
        [JsonProperty("authNumber")]
        public string AuthNumber { get; set; }
        
        [JsonProperty("referenceNumber")]
        public string ReferenceNumber { get; set; }
        
        [JsonProperty("lastDigits")]
        public string LastDigits { get; set; }
    }
}
