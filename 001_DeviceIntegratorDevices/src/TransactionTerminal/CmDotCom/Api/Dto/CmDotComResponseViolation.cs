/*
 * One field-level validation error from an API error response, used to build ErrorMessage.
 */
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Dto
{
    public class CmDotComResponseViolation
    {
        [JsonProperty("field")]
        public string Field { get; set; }

        [JsonProperty("in")]
        public string In { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
