/*
 * Message carrying a totals response; ResponseDeserializer returns its GetTotalsResponse for a
 * GetTotalsRequest.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Responses.GetTotals
{
    public class GetTotalsResponseMessage : AdyenMessage
    {
        public GetTotalsResponse GetTotalsResponse { get; set; }
    }
}
