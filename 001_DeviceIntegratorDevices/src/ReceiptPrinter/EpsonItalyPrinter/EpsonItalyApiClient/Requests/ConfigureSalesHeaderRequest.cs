/*
 * Defines the body posted to /cfg for the sales header: a Cfg object holding a company section
 * (Cmp) and a location section (Loc). JsonProperty maps each property to the host's short key. The
 * client's serializer settings leave null sections and fields out of the body.
 */
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter.EpsonItalyApiClient.Requests
{
    public class ConfigureSalesHeaderRequest
    {
        [JsonProperty("Cfg")]
        public Config Config { get; set; }
    }

    public class Config
    {
        [JsonProperty("Cmp")]
        public Company Company { get; set; }

        [JsonProperty("Loc")]
        public Localization Localization { get; set; }
    }

    public class Company
    {
        [JsonProperty("Nam")]
        public string Name { get; set; }
        [JsonProperty("Ctry")]
        public string Country { get; set; }
        [JsonProperty("TaxId")]
        public string TaxId { get; set; }
    }

    public class Localization
    {
        [JsonProperty("TL")]
        public string TransactionLocalization { get; set; }
        [JsonProperty("Adr")]
        public string Address { get; set; }
        [JsonProperty("Zip")]
        public string ZipCode { get; set; }
        [JsonProperty("City")]
        public string City { get; set; }
    }
}
