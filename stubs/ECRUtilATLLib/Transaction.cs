// Stand-in for the Elavon Smartlink Pro ECR utility COM library (a payment terminal): the sale
// object; with no terminal reachable DoTransaction fails as a refused connection.
namespace ECRUtilATLLib
{
    public interface Transaction
    {
        string TransactionStatusOut { get; }
        string HostTextOut { get; }
        string TotalAmountOut { get; }
        string RetrievalReferenceNumberOut { get; }
        string InvoiceNumberOut { get; }
        string CardSchemeNameOut { get; }
        string CardSchemeDataOut { get; }
        string PANOut { get; }
        short TokenisationStatusOut { get; }
        string TokenOut { get; }
        string TokenExpDateOut { get; }
        string TokenCardBrandOut { get; }
    }

    public class TransactionClass : Transaction
    {
        public string Amount1In { get; set; }
        public string Amount1LabelIn { get; set; }
        public string MessageNumberIn { get; set; }
        public string TransactionTypeIn { get; set; }
        public short EnableTokenIn { get; set; }
        public short SuspectedFraudIndicatorIn { get; set; }
        public string InputRequestedTokenTypeIn { get; set; }
        public short ReturnCardRespValueIn { get; set; }

        public string TransactionStatusOut { get; private set; }
        public string HostTextOut { get; private set; }
        public string TotalAmountOut { get; private set; }
        public string RetrievalReferenceNumberOut { get; private set; }
        public string InvoiceNumberOut { get; private set; }
        public string CardSchemeNameOut { get; private set; }
        public string CardSchemeDataOut { get; private set; }
        public string PANOut { get; private set; }
        public short TokenisationStatusOut { get; private set; }
        public string TokenOut { get; private set; }
        public string TokenExpDateOut { get; private set; }
        public string TokenCardBrandOut { get; private set; }

        /// <summary>
        /// Always throws, so every Out property stays null or zero; the Elavon library sends the
        /// sale to the terminal instead.
        /// </summary>
        public void DoTransaction() => throw Terminal.NotConnected();
    }
}
