
/*
 * Command 'K' request with a two-character merchant and app after the header; widths sum to 11, so
 * Length renders "0011". Unlike the other requests, its fields have setters.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Request
{
    [PCEftposMessage('K')]
    public class NormalStatusEnquiryRequest : RequestBase
    {
        [SerializeField(5, 2)]
        public string Merchant { get; set; }

        [SerializeField(6, 2)]
        public string App { get; set; }

        public NormalStatusEnquiryRequest(string subcode = "0", string merchant = "00", string app = "00")
            : base(subcode)
        {
            Merchant = merchant;
            App = app;
        }
    }
}
