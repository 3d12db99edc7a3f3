using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Espago
{
  public class EspagoPaymentResponse : IEspagoResponse
  {
    /// <summary>
    /// The wire name "payment_guid" is fixed by the JsonProperty attribute, so renaming the C#
    /// property does not change the payload.
    /// </summary>
    [JsonProperty("payment_guid")]
    public string Payment_Guid { get; set; } // pay attention: there is one underscore and not two as elsewhere
  }
}
