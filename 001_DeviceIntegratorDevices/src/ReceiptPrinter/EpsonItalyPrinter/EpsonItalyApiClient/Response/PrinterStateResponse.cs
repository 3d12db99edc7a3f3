/*
 * Holds the state read from /peri/print/state. A non-empty ErrorCode marks a failure, including
 * the client's own no-connection response.
 */
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter.EpsonItalyApiClient.Response
{
    public class PrinterStateResponse
    {
        public string ModuleName { get; set; }
        [JsonProperty("ID")]
        public string Id { get; set; }
        public string ErrorCode { get; set; }
        public string[] Warning { get; set; }
    }
}
