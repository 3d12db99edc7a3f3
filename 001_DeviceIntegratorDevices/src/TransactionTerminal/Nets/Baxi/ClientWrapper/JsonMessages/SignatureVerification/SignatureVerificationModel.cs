/*
 * Defines the JSON shapes for a signature confirmation exchange: a request whose confirm object
 * carries ver, id and desc, and a response whose confirm object carries ver, id and allow.
 * Newtonsoft.Json maps the short JSON keys onto the C# property names.
 */
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.JsonMessages.SignatureVerification
{
    public class ConfirmRequest
    {
        [JsonProperty("ver")]
        public string Version { get; set; }
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("desc")]
        public string Description { get; set; }
    }
    public class ConfirmResponse
    {
        [JsonProperty("ver")]
        public string Version { get; set; }
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("allow")]
        public int Allow { get; set; }
    }
    public sealed class SignatureVerificationRequest
    {
        [JsonProperty("confirm")]
        public ConfirmRequest Confirm { get; set; }
    }
    public sealed class SignatureVerificationResponse
    {
        /// <summary>
        /// Builds a fixed reply: ver "1.00", id 1, and allow 1 when response is true or 0 when
        /// false, so true serializes to {"confirm":{"ver":"1.00","id":1,"allow":1}}.
        /// </summary>
        public SignatureVerificationResponse(bool response)
        {
            Confirm = new ConfirmResponse()
            {
                Version = "1.00",
                Id = 1,
                Allow = response == true ? 1 : 0
            };
        }

        [JsonProperty("confirm")]
        public ConfirmResponse Confirm { get; set; }
    }
}
