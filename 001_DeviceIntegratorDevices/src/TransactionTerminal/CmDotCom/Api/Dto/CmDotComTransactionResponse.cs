/*
 * Transaction state returned by both the initiate POST and the status GET, inheriting the error
 * fields.
 */
using DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Enum;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Dto
{
    public class CmDotComTransactionResponse : CmDotComResponseBase
    {
        [JsonProperty("id")]
        public string TransactionId { get; set; }

        [JsonProperty("status")]
        [JsonConverter(typeof(StringEnumConverter))]
        public CmDotComTransactionStatusEnum Status { get; set; }

        [JsonProperty("result")]
        [JsonConverter(typeof(StringEnumConverter))]
        public CmDotComTransactionResultEnum? Result { get; set; }

        [JsonProperty("amount")]
        public CmDotComTransactionAmount Amount { get; set; }

        [JsonProperty("brand")]
        public string Brand { get; set; }

        [JsonProperty("receipt")]
        public string Receipt { get; set; }
    }
}
