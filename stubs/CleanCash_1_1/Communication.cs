// Stand-in for the CleanCash control unit COM library (a fiscal control unit): the connection
// string is checked, but no unit is ever found on the port, so the calls that need an open
// connection are illegal.
using System.Text.RegularExpressions;

namespace CleanCash_1_1
{
    public enum CommunicationResult
    {
        Ok,
        Illegal,
        Failed,
        PortBusy,
        PortNotFound,
        ConnectStringNull,
        ConnectStringInvalid,
        OutOfResources,
        NullParameter,
        InvalidParameter
    }

    public enum CommunicationStatus
    {
        Ok,
        DeviceBusy,
        ReceiptJournalNearlyFull,
        ReceiptJournalAlmostFull,
        DisplayEnabled,
        Malfunction
    }

    public enum CommunicationReceipt
    {
        Normal,
        Copy,
        Training,
        ProForma
    }

    public interface ICommunication
    {
        CommunicationResult Open(string connectionString);
        CommunicationResult Close();
        CommunicationResult RegisterPos(string organizationNumber, string posId);
        CommunicationResult CheckStatus();
        CommunicationResult StartReceipt();
        CommunicationResult SendReceipt(string date, string receiptId, CommunicationReceipt type, string total,
            string negativeTotal, string vat1, string vat2, string vat3, string vat4);
        CommunicationResult LastError { get; }
        int LastExtendedError { get; }
        CommunicationStatus LastUnitStatus { get; }
        string LastUnitStatusCodeList { get; }
        string LastControlCode { get; }
    }

    public class CommunicationClass : ICommunication
    {
        /// <summary>COM port, baud rate and flow control, e.g. "COM3:9600,None".</summary>
        private static readonly Regex ConnectionStringFormat = new Regex(@"^COM\d+:\d+,\w+$", RegexOptions.IgnoreCase);

        public CommunicationResult LastError { get; private set; }
        public int LastExtendedError { get; private set; }
        public CommunicationStatus LastUnitStatus { get; private set; }
        public string LastUnitStatusCodeList { get; private set; } = string.Empty;
        public string LastControlCode { get; private set; }

        public CommunicationResult Open(string connectionString)
        {
            if (connectionString == null)
                return Answer(CommunicationResult.ConnectStringNull);

            return Answer(ConnectionStringFormat.IsMatch(connectionString)
                ? CommunicationResult.PortNotFound
                : CommunicationResult.ConnectStringInvalid);
        }

        public CommunicationResult Close() => Answer(CommunicationResult.Illegal);
        public CommunicationResult RegisterPos(string organizationNumber, string posId) => Answer(CommunicationResult.Illegal);
        public CommunicationResult CheckStatus() => Answer(CommunicationResult.Illegal);
        public CommunicationResult StartReceipt() => Answer(CommunicationResult.Illegal);

        public CommunicationResult SendReceipt(string date, string receiptId, CommunicationReceipt type, string total,
            string negativeTotal, string vat1, string vat2, string vat3, string vat4)
            => Answer(CommunicationResult.Illegal);

        private CommunicationResult Answer(CommunicationResult result) => LastError = result;
    }
}
