
/*
 * Command 'G' logon request. The initialise handler sends it after set-dialog with a print flag of
 * "1" or "9" and every other field at its default. Declared widths sum to 16, so Length renders
 * "0016". PurchaseAnalysisData has width 0 and adds nothing to Length; the default size field
 * "000" matches an empty value.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Request
{
    [PCEftposMessage('G')]
    public sealed class LogonRequest : RequestBase
    {
        [SerializeField(5, 2)]
        public string Merchant { get; }

        [SerializeField(6, 1)]
        public string PrintReceiptFlag { get; }

        [SerializeField(7, 1)]
        public string CutReceiptFlag { get; }

        [SerializeField(8, 2)]
        public string App { get; }

        [SerializeField(9, 3)]
        public string PurchaseAnalysisDataSize { get; }

        [SerializeField(10, 0)]
        public string PurchaseAnalysisData { get; }

        public LogonRequest(string subCode = " ", string merchant = "00", string printReceiptFlag = "0", string cutReceiptFlag = "0", string app = "00", string purchaseAnalysisDataSize = "000", string purchaseAnalysisData = "")
            : base(subCode)
        {
            Merchant = merchant;
            PrintReceiptFlag = printReceiptFlag;
            CutReceiptFlag = cutReceiptFlag;
            App = app;
            PurchaseAnalysisDataSize = purchaseAnalysisDataSize;
            PurchaseAnalysisData = purchaseAnalysisData;
        }
    }
}
