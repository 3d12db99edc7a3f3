/*
 * Body of the POST that starts a purchase or refund on the terminal, serialized with snake_case
 * JSON names.
 */
using DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Enum;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Dto
{
    public class CmDotComInitiateTransactionRequest : CmDotComTransactionRequestBase
    {
        public CmDotComInitiateTransactionRequest(ICmDotComSettings settings)
            : base(settings)
        {
        }

        [JsonIgnore]
        public override string Endpoint => base.Endpoint + "/transactions";

        [JsonProperty("merchant_order_reference")]
        public string MerchantOrderReference { get; set; }

        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public CmDotComTransactionTypeEnum TransactionType { get; set; }

        [JsonProperty("amount")]
        public CmDotComTransactionAmount Amount { get; set; }
    }
}
