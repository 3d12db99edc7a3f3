/*
 * Error fields the API returns on failure, shared by all response types, plus a readable summary
 * of them.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace DeviceIntegrator.Devices.TransactionTerminal.CmDotCom.Api.Dto
{
    public class CmDotComResponseBase
    {
        [JsonProperty("violations")]
        public List<CmDotComResponseViolation> Violations { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("details")]
        public string Detail { get; set; }

        [JsonIgnore]
        public string ErrorMessage =>
            Violations != null ?
            Title + ": " + string.Join("\r\n", Violations.Select(v => $"{v.Field} in {v.In}: {v.Message}")) :
            Title + ": " + Detail;
    }
}
