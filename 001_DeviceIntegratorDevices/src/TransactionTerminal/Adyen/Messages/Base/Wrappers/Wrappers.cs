/*
 * Wraps a message in the outer JSON object, whose single key is SaleToPOIRequest for requests or
 * SaleToPOIResponse for responses, with the message as its value.
 */
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Wrappers;
using Newtonsoft.Json;

public class RequestMessageWrapper
{
    public RequestMessageWrapper(AdyenMessage msg)
    {
        SaleToPoiRequest = msg;
    }
    [JsonProperty("SaleToPOIRequest")]
    public AdyenMessage SaleToPoiRequest { get; set; }
}

public class ResponseMessageWrapper
{
    public ResponseMessageWrapper(AdyenMessage msg)
    {
        SaleToPoiResponse = msg;
    }

    [JsonProperty("SaleToPOIResponse")] 
    public AdyenMessage SaleToPoiResponse { get; set; }
}
