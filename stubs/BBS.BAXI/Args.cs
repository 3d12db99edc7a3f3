// Stand-in for the Nets BAXI terminal SDK (a payment terminal): the argument objects of the
// control's calls, holding what they are given.
namespace BBS.BAXI
{
    public class AdministrationArgs
    {
        public AdministrationArgs(int admCode, string operID)
        {
            AdmCode = admCode;
            OperID = operID;
        }

        public int AdmCode { get; }
        public string OperID { get; }
    }

    public class TransferAmountArgs
    {
        public string OperID { get; set; }
        public int Type1 { get; set; }
        public int Amount1 { get; set; }
        public int Type2 { get; set; }
        public int Amount2 { get; set; }
        public int Type3 { get; set; }
        public int Amount3 { get; set; }
        public string HostData { get; set; }
        public string ArticleDetails { get; set; }
        public string PaymentConditionCode { get; set; }
        public string AuthCode { get; set; }
    }

    public class SendTldArgs
    {
        public string TldType { get; set; }
        public byte[] TldField { get; set; }
    }

    public class SendJsonArgs
    {
    }

    public class TransferCardDataArgs
    {
    }

    public class BiBAdministrationArgs
    {
    }

    public class BiBTransactionArgs
    {
    }
}
