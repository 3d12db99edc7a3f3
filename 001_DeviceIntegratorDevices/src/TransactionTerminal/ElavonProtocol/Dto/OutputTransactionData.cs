using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Dto
{
    /// <summary>
    /// One transaction reply of the Elavon protocol, tag by tag as the terminal sends it: text fields
    /// stay ASCII strings, exponents and flags the raw byte. Amounts are in minor units, e.g. "1250"
    /// is 12.50.
    /// </summary>
    public class OutputTransactionData : ITransactionResult
    {
        /// <summary>
        /// CollectedAmount always scales by 0.01 and never reads the currency exponent fields, so
        /// "1250" gives 12.50 even when the reply states another exponent.
        /// </summary>
        private const decimal CASH_MUTLIPLIER = 0.01m;

        /// <summary>
        /// 0 for a reply that was read, 1 for a failed or unparsed query.
        /// </summary>
        public short DiagRequestOut { get; set; }
        public string MessageNumberOut { get; set; }
        public TransactionStatusOut TransactionStatusOut { get; set; }
        public EntryMethodOut EntryMethodOut { get; set; }
        public string AcquirerMerchantIDOut { get; set; }
        public string DateTimeOut { get; set; }
        public string CardSchemeNameOut { get; set; }
        /// <summary>
        /// A missing PAN becomes an empty string in CreditCardInfo, while a missing scheme name
        /// yields no card info at all.
        /// </summary>
        public string PANOut { get; set; }
        public string StartDateOut { get; set; }
        public string ExpiryDateOut { get; set; }
        public string AcquirerResponseCodeOut { get; set; }
        public string AuthorisationCodeOut { get; set; }
        public string MerchantNameOut { get; set; }
        public string MerchantAddress1Out { get; set; }
        public string MerchantAddress2Out { get; set; }
        public string MerchantAddress3Out { get; set; }
        public string MerchantAddress4Out { get; set; }
        public string TransactionCurrencyCodeOut { get; set; }
        /// <summary>
        /// This is the raw exponent byte as sent. CollectedAmount does not use it.
        /// </summary>
        public byte TransactionCurrencyExpOut { get; set; }
        public string CardCurrencyCodeOut { get; set; }
        public byte CardCurrencyExpOut { get; set; }
        /// <summary>
        /// This is text in minor units. Values outside int range, e.g. "3000000000", also make
        /// CollectedAmount zero.
        /// </summary>
        public string TotalAmountOut { get; set; }
        public string AdditionalAmountOut { get; set; }
        public string EMVCardExpiryDateOut { get; set; }
        public string AppEffectiveDateOut { get; set; }
        public string AIDOut { get; set; }
        public string AppPreferredNameOut { get; set; }
        public string AppLabelOut { get; set; }
        public string TerminalIdentifierOut { get; set; }
        public string EMVTransactionTypeOut { get; set; }
        public string AppCryptogramOut { get; set; }
        /// <summary>
        /// A null here or in InvoiceNumberOut joins as empty, so with both missing GetPaymentNumber
        /// gives "/".
        /// </summary>
        public string RetrievalReferenceNumOut { get; set; }
        public string InvoiceNumberOut { get; set; }
        public string BatchNumberOut { get; set; }
        public string CustomLine1Out { get; set; }
        public string CustomLine2Out { get; set; }
        public string CustomLine3Out { get; set; }
        public string CustomLine4Out { get; set; }
        public byte IsDCCTransactionOut { get; set; }
        public string DCCAmountOut { get; set; }
        public string ConversionRateOut { get; set; }
        public string FXMarkupOut { get; set; }
        public byte FXExponentAppliedOut { get; set; }
        public string PANSequenceNumberOut { get; set; }
        public string AcquirerNameOut { get; set; }
        public string CommissionOut { get; set; }
        public string TerminalCountryCodeOut { get; set; }
        public string TerminalCurrencyCodeOut { get; set; }
        public byte TerminalCurrencyExpOut { get; set; }
        public string CashierIDOut { get; set; }
        public string TableIdentifierOut { get; set; }
        public string CardholderNameOut { get; set; }
        public string AvailableBalanceOut { get; set; }
        public string ApplicationIDOut { get; set; }
        public string PreAuthRefNumOut { get; set; }
        public byte IsTaxFreeRequiredOut { get; set; }
        public byte IsExchangeRateUpdateRequiredOut { get; set; }
        public string HostTextOut { get; set; }
        public string CommercialCodeDataOut { get; set; }
        public string DonationAmountOut { get; set; }
        public string AVSResponseOut { get; set; }
        public string PartialAuthAmountOut { get; set; }

        /// <summary>
        /// A total that does not parse as an int gives zero.
        /// </summary>
        public decimal CollectedAmount
            => int.TryParse(TotalAmountOut, out var amount) ? amount * CASH_MUTLIPLIER : decimal.Zero;

        /// <summary>
        /// Card info is present only when the terminal returned a scheme name.
        /// </summary>
        public IOptional<CreditCardInfo> CreditCardInfo
            => string.IsNullOrWhiteSpace(CardSchemeNameOut)
                ? new None<CreditCardInfo>()
                : new Some<CreditCardInfo>(new CreditCardInfo(CardSchemeNameOut, PANOut ?? string.Empty));

        public TerminalReceipt TerminalReceipt { get; set; }

        /// <summary>
        /// Joins the retrieval reference and the invoice number, e.g. "123456/0042".
        /// </summary>
        public string GetPaymentNumber() => RetrievalReferenceNumOut + "/" + InvoiceNumberOut;

        /// <summary>
        /// Every status other than Authorised counts as not successful.
        /// </summary>
        public bool VerifyIsSuccess() => TransactionStatusOut == TransactionStatusOut.Authorised;
    }
}
