// Stand-in for the Elavon Smartlink Pro ECR utility COM library (a payment terminal): the
// settlement object; with no terminal reachable DoSettlement fails as a refused connection.
namespace ECRUtilATLLib
{
    public interface Settlement
    {
        string MessageNumberOut { get; }
        string SettlementStatusOut { get; }
        string SettlementDateTimeOut { get; }
        string SettleResponseOut { get; }
        string HelpDeskNumberOut { get; }
        string MerchantNameOut { get; }
        string MerchantAddress1Out { get; }
        string MerchantAddress2Out { get; }
        string MerchantAddress3Out { get; }
        string MerchantAddress4Out { get; }
        string AcquirerMerchantIDOut { get; }
        string TerminalIdentifierOut { get; }
        string TerminalCountryCodeOut { get; }
        string TerminalCurrencyCodeOut { get; }
        string TerminalCurrencyExponentOut { get; }
        string BatchNumberOut { get; }
        string AcquirerNameOut { get; }
        string CashbacksAmountOut { get; }
        string CashbacksCountOut { get; }
        string DebitAmountOut { get; }
        string DebitCountOut { get; }
        string CreditAmountOut { get; }
        string CreditCountOut { get; }
        string SalesVoidAmountOut { get; }
        string SalesVoidCountOut { get; }
        string RefundsVoidAmountOut { get; }
        string RefundsVoidCountOut { get; }
        string IsGratuityEnabledOut { get; }
        string GratuityAmountOut { get; }
        string IsShiftProcessEnabledOut { get; }
        string SumOrDetailReportOut { get; }
        string TransactionDetailDataRecordNumberOut { get; }
        string DiagRequestOut { get; }
        string AutoRefundsCountOut { get; }
        string AutoRefundsAmountOut { get; }
    }

    public class SettlementClass : Settlement
    {
        public string MessageNumberIn { get; set; }
        public short ReturnApmDataIn { get; set; }

        public string MessageNumberOut { get; private set; }
        public string SettlementStatusOut { get; private set; }
        public string SettlementDateTimeOut { get; private set; }
        public string SettleResponseOut { get; private set; }
        public string HelpDeskNumberOut { get; private set; }
        public string MerchantNameOut { get; private set; }
        public string MerchantAddress1Out { get; private set; }
        public string MerchantAddress2Out { get; private set; }
        public string MerchantAddress3Out { get; private set; }
        public string MerchantAddress4Out { get; private set; }
        public string AcquirerMerchantIDOut { get; private set; }
        public string TerminalIdentifierOut { get; private set; }
        public string TerminalCountryCodeOut { get; private set; }
        public string TerminalCurrencyCodeOut { get; private set; }
        public string TerminalCurrencyExponentOut { get; private set; }
        public string BatchNumberOut { get; private set; }
        public string AcquirerNameOut { get; private set; }
        public string CashbacksAmountOut { get; private set; }
        public string CashbacksCountOut { get; private set; }
        public string DebitAmountOut { get; private set; }
        public string DebitCountOut { get; private set; }
        public string CreditAmountOut { get; private set; }
        public string CreditCountOut { get; private set; }
        public string SalesVoidAmountOut { get; private set; }
        public string SalesVoidCountOut { get; private set; }
        public string RefundsVoidAmountOut { get; private set; }
        public string RefundsVoidCountOut { get; private set; }
        public string IsGratuityEnabledOut { get; private set; }
        public string GratuityAmountOut { get; private set; }
        public string IsShiftProcessEnabledOut { get; private set; }
        public string SumOrDetailReportOut { get; private set; }
        public string TransactionDetailDataRecordNumberOut { get; private set; }
        public string DiagRequestOut { get; private set; }
        public string AutoRefundsCountOut { get; private set; }
        public string AutoRefundsAmountOut { get; private set; }

        public void DoSettlement() => throw Terminal.NotConnected();
    }
}
