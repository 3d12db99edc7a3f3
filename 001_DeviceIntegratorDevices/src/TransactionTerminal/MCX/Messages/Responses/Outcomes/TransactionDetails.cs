/*
 * Holds the details of one transaction: amounts as decimals, the printing indicator as an int, the
 * other fields as strings, plus a sequence of TLV tags. Every property is assigned only by the
 * constructor. ToString renders a fixed subset of them, including a card token looked up among the
 * tags, as multi-line log text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Outcomes
{
    /// <summary>
    /// The class is sealed and its private setters are used only by the constructor. After creation
    /// an instance changes only if the Tags sequence it was given is changed by its owner.
    /// </summary>
    public sealed class TransactionDetails
    {
        public string AuthorizationCode { get; private set; }
        public string ServerErrorMessage { get; private set; }
        public string MerchantId { get; private set; }
        public string CardNumber { get; private set; }
        public string Date { get; private set; }
        public string Time { get; private set; }
        public string CardsetName { get; private set; }
        public string ReaderUsed { get; private set; }
        public string TerminalId { get; private set; }
        public string AuthorizationRequestMessageNumber { get; private set; }
        public string AuthorizationCodeSource { get; private set; }
        public decimal TransactionAmount { get; private set; }
        public string CardholderAuthorizationMethod { get; private set; }
        public string EMVCardTransactionCount { get; private set; }
        public string EMVTransactionCryptogram { get; private set; }
        public string EMVApplicationIdentifier { get; private set; }
        public string BonusPointsForPrepaidTransactions { get; private set; }
        public string DisallowedGoodsList { get; private set; }
        public string TransactionReferenceNumber { get; private set; }
        /// <summary>
        /// Only these three properties come from parameters declared as nullable strings, so they
        /// may hold null.
        /// </summary>
        public string EncryptedPANNumber { get; private set; }
        public string TVR { get; private set; }
        public string TSI { get; private set; }
        public int TerminalPrintingIndicator { get; private set; }
        public string TransactionCurrency { get; private set; }
        public string TerminalCurrency { get; private set; }
        public decimal TransactionAmountInTerminalCurrency { get; private set; }
        public string CurrencyExchangeRate { get; private set; }
        public string DDCText1 { get; private set; }
        public string DDCText2 { get; private set; }
        public decimal CashAmountCashback { get; private set; }
        public decimal VisaAvailableOfflineSpendingAmount { get; private set; }
        public decimal DCCCurrencyExponent { get; private set; }
        /// <summary>
        /// Holds the sequence passed to the constructor, stored as is and not copied. ToString
        /// searches it, and FirstOrDefault throws ArgumentNullException when it is null.
        /// </summary>
        public IEnumerable<TlvTag> Tags { get; private set; }

        /// <summary>
        /// Assigns each argument to its property without any check, so nulls and empty strings are
        /// kept as given. Many adjacent parameters share the string type, so a call with two of
        /// them swapped still compiles; callers must follow this order exactly.
        /// </summary>
        public TransactionDetails(string authorizationCode, string serverErrorMessage, string merchantId, string cardNumber,
            string date, string time, string cardsetName, string readerUsed, string terminalId,
            string authorizationRequestMessageNumber, string authorizationCodeSource, decimal transactionAmount,
            string cardholderAuthorizationMethod, string emvCardTransactionCount, string emvTransactionCryptogram,
            string emvApplicationIdentifier, string bonusPointsForPrepaidTransactions, string disallowedGoodsList,
            string transactionReferenceNumber, string? encryptedPanNumber, string? tvr, string? tsi,
            int terminalPrintingIndicator, string transactionCurrency, string terminalCurrency,
            decimal transactionAmountInTerminalCurrency, string currencyExchangeRate, string ddcText1, string ddcText2,
            decimal cashAmountCashback, decimal visaAvailableOfflineSpendingAmount, decimal dccCurrencyExponent,
            IEnumerable<TlvTag> tags)
        {
            AuthorizationCode = authorizationCode;
            ServerErrorMessage = serverErrorMessage;
            MerchantId = merchantId;
            CardNumber = cardNumber;
            Date = date;
            Time = time;
            CardsetName = cardsetName;
            ReaderUsed = readerUsed;
            TerminalId = terminalId;
            AuthorizationRequestMessageNumber = authorizationRequestMessageNumber;
            AuthorizationCodeSource = authorizationCodeSource;
            TransactionAmount = transactionAmount;
            CardholderAuthorizationMethod = cardholderAuthorizationMethod;
            EMVCardTransactionCount = emvCardTransactionCount;
            EMVTransactionCryptogram = emvTransactionCryptogram;
            EMVApplicationIdentifier = emvApplicationIdentifier;
            BonusPointsForPrepaidTransactions = bonusPointsForPrepaidTransactions;
            DisallowedGoodsList = disallowedGoodsList;
            TransactionReferenceNumber = transactionReferenceNumber;
            EncryptedPANNumber = encryptedPanNumber;
            TVR = tvr;
            TSI = tsi;
            TerminalPrintingIndicator = terminalPrintingIndicator;
            TransactionCurrency = transactionCurrency;
            TerminalCurrency = terminalCurrency;
            TransactionAmountInTerminalCurrency = transactionAmountInTerminalCurrency;
            CurrencyExchangeRate = currencyExchangeRate;
            DDCText1 = ddcText1;
            DDCText2 = ddcText2;
            CashAmountCashback = cashAmountCashback;
            VisaAvailableOfflineSpendingAmount = visaAvailableOfflineSpendingAmount;
            DCCCurrencyExponent = dccCurrencyExponent;
            Tags = tags;
        }

        /// <summary>
        /// Writes seventeen fields, one per line, and leaves out ReaderUsed, the EMV fields, TVR,
        /// TSI, the cashback and the currency-exchange values. The labels and their order match
        /// those logged by McxConnectionProvider.EndTransaction, which adds the result code and
        /// transaction number before them.
        /// </summary>
        public override string ToString()
        {
            // The first tag whose Prefix equals "DF03" is shown as the card token. With no such
            // tag, token is null and the CardToken line ends after the equals sign, since a null
            // interpolates as empty text.
            var token = Tags.FirstOrDefault(x => x.Prefix == "DF03");

            var logBuilder = new StringBuilder();

            logBuilder.AppendLine($"AuthorizationCode = {AuthorizationCode}");
            // ServerErrorMessage is written under the label Message, the same label EndTransaction
            // uses.
            logBuilder.AppendLine($"Message = {ServerErrorMessage}");
            logBuilder.AppendLine($"MerchantId = {MerchantId}");
            logBuilder.AppendLine($"CardNumber = {CardNumber}");
            logBuilder.AppendLine($"Date = {Date}");
            logBuilder.AppendLine($"Time = {Time}");
            logBuilder.AppendLine($"CardsetName = {CardsetName}");
            logBuilder.AppendLine($"TerminalId = {TerminalId}");
            logBuilder.AppendLine($"AuthorizationRequestMessageNumber = {AuthorizationRequestMessageNumber}");
            logBuilder.AppendLine($"AuthorizationCodeSource = {AuthorizationCodeSource}");
            logBuilder.AppendLine($"TransactionAmount = {TransactionAmount}");
            logBuilder.AppendLine($"TransactionAmountInTerminalCurrency = {TransactionAmountInTerminalCurrency}");
            logBuilder.AppendLine($"TransactionReferenceNumber = {TransactionReferenceNumber}");
            logBuilder.AppendLine($"TransactionCurrency = {TransactionCurrency}");
            logBuilder.AppendLine($"TerminalCurrency = {TerminalCurrency}");
            logBuilder.AppendLine($"CardToken = {token?.FormHex()}");
            logBuilder.AppendLine($"CardholderAuthorizationMethod = {CardholderAuthorizationMethod}");

            return logBuilder.ToString();
        }
    }
}
