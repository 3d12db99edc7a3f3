
/*
 * Command '5' request with three one-character flags after the common header. Its declared widths
 * sum to 10, 7 for the header and 3 here, so Length renders as "0010". CutReceiptFlag defaults to
 * "1" and the other flags to "0".
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Request
{
    [PCEftposMessage('5')]
    public sealed class DisplayControlPanelRequest : RequestBase
    {
        [SerializeField(5, 1)]
        public string ReceiptAutoPrintFlag { get; }

        [SerializeField(6, 1)]
        public string CutReceiptFlag { get; }

        [SerializeField(7, 1)]
        public string ReturnType { get; }

        public DisplayControlPanelRequest(string subCode = "0", string receiptAutoPrintFlag = "0", string cutReceiptFlag = "1", string returnType = "0")
            : base(subCode)
        {
            ReceiptAutoPrintFlag = receiptAutoPrintFlag;
            CutReceiptFlag = cutReceiptFlag;
            ReturnType = returnType;
        }
    }
}
