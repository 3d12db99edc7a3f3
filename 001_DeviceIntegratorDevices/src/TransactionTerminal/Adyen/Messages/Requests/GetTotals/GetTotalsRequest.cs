/*
 * Request body that asks the terminal for its transaction totals, with a filter that can name a
 * terminal by its id.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Base.Converter;
using DeviceIntegrator.Infrastructure.Extension;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Adyen.Messages.Requests.GetTotals
{
    public class GetTotalsRequest : IAdyenRequest
    {
        public GetTotalsRequest()
        {
            TotalFilter = new TotalFilter();
        }

        /// <summary>
        /// The poiId given here is replaced when the request is wrapped in GetTotalsRequestMessage,
        /// which writes the header's terminal id into TerminalId.
        /// </summary>
        public GetTotalsRequest(string poiId)
        {
            TotalFilter = new TotalFilter(poiId);
        }

        public TotalFilter TotalFilter { get; }
    }

    public class TotalFilter
    {
        public TotalFilter()
        {
        }

        public TotalFilter(string poiId)
        {
            TerminalId = poiId;
        }

        [JsonProperty("POIID")]
        public string TerminalId { get; set; }
    }
}
