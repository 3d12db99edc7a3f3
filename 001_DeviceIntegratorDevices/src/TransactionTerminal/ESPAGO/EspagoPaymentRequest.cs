using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Espago
{
  public class EspagoPaymentRequest : IEspagoRequest // instantiate with helper method: EspagoPaymentRequest.Create()
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="EspagoPaymentRequest"></see> class.
    /// This is private for use only within helper method to also make sure it is initialized with proper properties values.
    /// </summary>
    /// <param name="amount">The amount.</param>
    /// <param name="description">The description.</param>
    /// <param name="fetchClient">if set to <c>true</c> [fetch client].</param>
    /// <param name="currencySymbol">The ISO currency symbol e.g. USD, EUR, GBP.</param>
    /// <param name="terminalId">The terminal id.</param>
    private EspagoPaymentRequest( decimal amount, string description, bool fetchClient, string currencySymbol, string terminalId )
    {
      // The constructor is private, so every instance comes from Create and always carries the
      // three callback URLs.
      Amount = amount;
      IsoCurrencySymbol = currencySymbol;
      Description = description;
      TerminalId = terminalId;
      FetchClient = fetchClient;
      // Kind is always "mobile" here; nothing in Create overrides it.
      Kind = "mobile";
    }

    /// <summary>
    /// Amount is serialized as a JSON decimal, so 12.5 goes out as 12.5 and is not converted to
    /// minor units.
    /// </summary>
    [JsonProperty("amount")]
    public decimal Amount { get; private set; }

    [JsonProperty("currency")]
    public string IsoCurrencySymbol { get; private set; }

    [JsonProperty("description")]
    public string Description { get; private set; }

    /// <summary>
    /// TerminalId is sent unchanged from settings; a null value is serialized as JSON null.
    /// </summary>
    [JsonProperty("terminal")]
    public string TerminalId { get; private set; }

    /// <summary>
    /// Gets or sets the positive URL. This value is hardcoded.
    /// </summary>
    [JsonProperty("positive_url")]
    public string PositiveUrl { get; set; }

    /// <summary>
    /// Gets or sets the negative URL. This value is hardcoded.
    /// </summary>
    [JsonProperty("negative_url")]
    public string NegativeUrl { get; set; }

    /// <summary>
    /// Gets or sets the back request URL. This value is hardcoded.
    /// </summary>
    [JsonProperty("back_request_url")]
    public string BackRequestUrl { get; set; }

    /// <summary>
    /// Gets a value indicating whether setting true allows requesting client information.
    /// </summary>
    [JsonProperty("fetch_client")]
    public bool FetchClient { get; private set; } // true will allow requesting client information

    /// <summary>
    /// Gets or sets the kind of payment.
    /// </summary>
    [JsonProperty("kind")]
    public string Kind { get; set; } // hardcoded as "mobile"

    /// <summary>
    /// Helper method to create instance of self. Additionally, hardcoded properties values are set.
    /// </summary>
    /// <param name="amount">The amount.</param>
    /// <param name="description">The description.</param>
    /// <param name="currencySymbol">The ISO currency symbol e.g. USD, EUR, GBP.</param>
    /// <param name="fetchClient">if set to <c>true</c> [fetch client].</param>
    /// <param name="host">The host.</param>
    /// <param name="terminalId">The terminal id.</param>
    /// <returns>A fully construted instance of type <see cref="EspagoPaymentRequest"></see>.</returns>
    public static EspagoPaymentRequest Create( decimal amount, string description, string currencySymbol, bool fetchClient, string host, string terminalId )
    {
      return new EspagoPaymentRequest( amount, description, fetchClient, currencySymbol, terminalId)
      {
        NegativeUrl = host + "/PosWeb/content/devices/espago/negative.cshtml",
        PositiveUrl = host + "/PosWeb/content/devices/espago/positive.cshtml",
        BackRequestUrl = host + "/PosWebApi/api/espago/notifypaymentresult",
      };
    }
  }
}
