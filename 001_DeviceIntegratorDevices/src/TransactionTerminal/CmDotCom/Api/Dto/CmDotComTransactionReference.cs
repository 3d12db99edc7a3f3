/*
 * Wraps a transaction id as it appears in JSON under id.
 */
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Dto
{
    public class CmDotComTransactionReference
    {
        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
