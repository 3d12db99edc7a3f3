
/*
 * Command 'P' settlement request. The sub-code carries the kind: "S" by default, or "P" when the
 * settlement handler asks for a pre-settlement, which leaves every other field at its default.
 * Declared widths sum to 17, so Length renders "0017". The zero-width PurchaseAnalysisData adds
 * nothing to that total.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Request
{
    [PCEftposMessage('P')]
    public sealed class SettlementRequest : RequestBase
    {
        [SerializeField(5, 2)]
        public string Merchant { get; }

        [SerializeField(6, 1)]
        public string ReceiptAutoPrintFlag { get; }

        [SerializeField(7, 1)]
        public string CutReceiptFlag { get; }

        [SerializeField(8, 1)]
        public string ResetTotals { get; }

        [SerializeField(9, 2)]
        public string App { get; }

        [SerializeField(10, 3)]
        public string PurchaseAnalysisDataSize { get; }

        [SerializeField(11, 0)]
        public string PurchaseAnalysisData { get; }

        public SettlementRequest(string subCode = "S", string merchant = "00", string receiptAutoPrintFlag = "0", string cutReceiptFlag = "0", string resetTotals = "0", string app = "00", string purchaseAnalysisDataSize = "000", string purchaseAnalysisData = "") : base(subCode)
        {
            Merchant = merchant;
            ReceiptAutoPrintFlag = receiptAutoPrintFlag;
            CutReceiptFlag = cutReceiptFlag;
            ResetTotals = resetTotals;
            App = app;
            PurchaseAnalysisDataSize = purchaseAnalysisDataSize;
            PurchaseAnalysisData = purchaseAnalysisData;
        }
    }
}
