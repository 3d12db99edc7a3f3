/*
 * Wraps a totals request in a GetTotals-category message whose header is built from the handler's
 * device model, terminal serial number and endpoint id.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Infrastructure.TransactionData;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base;
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.GetTotals
{
    public class GetTotalsRequestMessage : AdyenMessage
    {
        public GetTotalsRequestMessage(GetTotalsRequest request, ITransactionDataHandler handler) 
            : base(handler.DeviceModel, handler.TerminalSerialNumber, handler.StationContext.EndpointId.ToString(), MessageCategoryEnum.GetTotals)
        {
            // Changes the caller's request object: the filter's terminal id is always overwritten
            // with the header's, so both carry the same value.
            request.TotalFilter.TerminalId = MessageHeader.TerminalId;
            GetTotalsRequest = request;
        }

        public GetTotalsRequest GetTotalsRequest { get; }
    }
}
