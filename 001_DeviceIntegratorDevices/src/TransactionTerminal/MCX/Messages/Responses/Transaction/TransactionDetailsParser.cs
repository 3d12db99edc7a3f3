/*
 * Splits a transaction details string on commas into a TransactionDetails object; the factory
 * hands out a new parser on each call. Fields 0 to 27 must all be present. The later fields
 * (second DDC text, cashback, Visa offline amount, DCC exponent and tags) are read only when the
 * split yields enough parts, and otherwise default to empty or zero. Blank optional numbers become
 * zero, but the transaction amount has no blank check. The last field, when present, is a run of
 * tag-length-data entries decoded by ParseTags.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Outcomes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Transaction
{
    /// <summary>
    /// Marked for the dependency injection infrastructure. Create returns a new parser each time;
    /// the parser keeps no state beyond a constant.
    /// </summary>
    [Dependency]
    public sealed class TransactionDetailsParserFactory : ITransactionDetailsParserFactory
    {
        public ITransactionDetailsParser Create()
        {
            return new TransactionDetailsParser();
        }
    }
    public sealed class TransactionDetailsParser : ITransactionDetailsParser
    {
        private const char MESSAGE_SEPARATOR = ',';

        public TransactionDetails Parse(string details)
        {
            // Split keeps empty entries, so blank fields keep their index; fewer than 28 parts
            // makes one of the required reads below throw IndexOutOfRangeException.
            var transactionDetails = details.Split(MESSAGE_SEPARATOR);
            var authCode = transactionDetails[(int) MessageLayout.AuthorizationCode];
            var serverErrorMessage = transactionDetails[(int)MessageLayout.ServerErrorMessage];
            var merchantId = transactionDetails[(int)MessageLayout.MerchantId];
            var cardNumber = transactionDetails[(int)MessageLayout.CardNumber];
            var date = transactionDetails[(int)MessageLayout.Date];
            var time = transactionDetails[(int)MessageLayout.Time];
            var cardsetName = transactionDetails[(int)MessageLayout.CardsetName];
            var readerUsed = transactionDetails[(int)MessageLayout.ReaderUsed];
            var terminalId = transactionDetails[(int)MessageLayout.TerminalId];
            var requestNumber = transactionDetails[(int)MessageLayout.AuthorizationRequestMessageNumber];
            var authCodeSource = transactionDetails[(int)MessageLayout.AuthorizationCodeSource];
            // Unlike the optional amounts, this field has no blank check, so an empty amount makes
            // decimal.Parse throw FormatException. Parsing uses the current culture, so the
            // accepted decimal separator depends on it.
            var transactionAmount = decimal.Parse(transactionDetails[(int)MessageLayout.TransactionAmount]);
            var cardholderAuthorizationMethod = transactionDetails[(int)MessageLayout.CardholderAuthorizationMethod];
            var emvCardTransactionCount = transactionDetails[(int)MessageLayout.EMVCardTransactionCount];
            var emvCryptogram = transactionDetails[(int)MessageLayout.EMVTransactionCryptogram];
            var emvApplicationIdent = transactionDetails[(int)MessageLayout.EMVApplicationIdentifier];
            var bonusPoints = transactionDetails[(int)MessageLayout.BonusPointsForPrepaidTransactions];
            var disallowedGoodsList = transactionDetails[(int)MessageLayout.DisallowedGoodsList];
            var referenceNumber = transactionDetails[(int) MessageLayout.TransactionReferenceNumber];
            var encryptedPanNumber = transactionDetails[(int)MessageLayout.EncryptedPANNumber];
            var tvr = transactionDetails[(int) MessageLayout.TVR];
            var tsi = transactionDetails[(int)MessageLayout.TSI];
            // Blank or whitespace gives 0; any other text that is not an integer throws.
            var terminalPrintingIndicator = !string.IsNullOrWhiteSpace(transactionDetails[(int) MessageLayout.TerminalPrintingIndicator]) ? int.Parse(transactionDetails[(int)MessageLayout.TerminalPrintingIndicator]) : 0;
            var transactionCurrency = transactionDetails[(int) MessageLayout.TransactionCurrency];
            var terminalCurrency = transactionDetails[(int)MessageLayout.TerminalCurrency];
            var transactionAmountInTerminalCurrency = !string.IsNullOrWhiteSpace(transactionDetails[(int)MessageLayout.TransactionAmountInTerminalCurrency]) ? decimal.Parse(transactionDetails[(int)MessageLayout.TransactionAmountInTerminalCurrency]) : decimal.Zero;
            var currencyExchangeRate = transactionDetails[(int)MessageLayout.CurrencyExchangeRate];
            var ddcText1 = transactionDetails[(int)MessageLayout.DDCText1];
            // Each length check is the field's index plus one: DDCText2 is index 28, so it needs
            // 29 parts. The same pattern runs up to Tags at index 32, which needs 33 parts.
            var ddcText2 = transactionDetails.Length >= 29 ? transactionDetails[(int)MessageLayout.DDCText2] : string.Empty;
            var cashAmountCashback = transactionDetails.Length >= 30 && !string.IsNullOrWhiteSpace(transactionDetails[(int)MessageLayout.CashAmountCashback]) ? decimal.Parse(transactionDetails[(int) MessageLayout.CashAmountCashback]) : decimal.Zero;
            var availableOfflineAmount = transactionDetails.Length >= 31 && !string.IsNullOrWhiteSpace(transactionDetails[(int)MessageLayout.VisaAvailableOfflineSpendingAmount]) ? decimal.Parse(transactionDetails[(int) MessageLayout.VisaAvailableOfflineSpendingAmount]) : decimal.Zero;
            // The exponent is parsed as a decimal like the amounts, so "2" gives 2m, and a blank
            // field gives zero.
            var dccExponent = transactionDetails.Length >= 32 && !string.IsNullOrWhiteSpace(transactionDetails[(int) MessageLayout.DCCCurrencyExponent]) ? decimal.Parse(transactionDetails[(int) MessageLayout.DCCCurrencyExponent]) : decimal.Zero;

            // Tags are the 33rd part; any parts after it are ignored, and a missing tag field
            // gives an empty list.
            var tags = transactionDetails.Length < 33 ? new List<TlvTag>() : ParseTags(transactionDetails[(int) MessageLayout.Tags]);
            return new TransactionDetails(authCode, serverErrorMessage, merchantId, cardNumber, date, time, cardsetName,
                readerUsed, terminalId, requestNumber, authCodeSource, transactionAmount, cardholderAuthorizationMethod,
                emvCardTransactionCount, emvCryptogram, emvApplicationIdent, bonusPoints, disallowedGoodsList, referenceNumber,
                encryptedPanNumber, tvr, tsi, terminalPrintingIndicator,
                transactionCurrency, terminalCurrency, transactionAmountInTerminalCurrency, currencyExchangeRate, ddcText1,
                ddcText2, cashAmountCashback, availableOfflineAmount, dccExponent, tags);
        }

        /// <summary>
        /// Field positions in the comma-separated details. Every read indexes by these values, and
        /// the length checks above hard-code indexes 28 to 32, so inserting or reordering members
        /// shifts every later field.
        /// </summary>
        private enum MessageLayout
        {
            AuthorizationCode,
            ServerErrorMessage,
            MerchantId,
            CardNumber,
            Date,
            Time,
            CardsetName,
            ReaderUsed,
            TerminalId,
            AuthorizationRequestMessageNumber,
            AuthorizationCodeSource,
            TransactionAmount,
            CardholderAuthorizationMethod,
            EMVCardTransactionCount,
            EMVTransactionCryptogram,
            EMVApplicationIdentifier,
            BonusPointsForPrepaidTransactions,
            DisallowedGoodsList,
            TransactionReferenceNumber,
            EncryptedPANNumber,
            TVR,
            TSI,
            TerminalPrintingIndicator,
            TransactionCurrency,
            TerminalCurrency,
            TransactionAmountInTerminalCurrency,
            CurrencyExchangeRate,
            DDCText1,
            DDCText2,
            CashAmountCashback,
            VisaAvailableOfflineSpendingAmount,
            DCCCurrencyExponent,
            Tags
        }

        /// <summary>
        /// Reads the tag field in sequence; each tag is 'D', a three-character tag suffix, a two-character
        /// hex length in bytes, then the data as hex text, two characters a byte. "DF0102AB4D" gives
        /// tag "DF01", length "02", data "AB4D".
        /// </summary>
        private IEnumerable<TlvTag> ParseTags(String tags)
        {
            // Anything before the first 'D' is dropped; the length decides where the next tag starts,
            // and a tag cut short before its length makes Substring throw.
            var tagsList = new List<TlvTag>();
            var position = tags.IndexOf('D');
            if (position < 0)
            {
                // A field with no 'D' yields an empty list, the same result as when the tag field
                // is absent.
                return tagsList;
            }
            // The loop stops when position lands exactly on the end; capping the data length keeps
            // it from stepping past the end.
            while (position < tags.Length)
            {
                // Only the first tag is found by searching for 'D'; each later tag is taken from
                // its position, whether or not it starts with 'D'.
                var tag = tags.Substring(position, 4);
                var length = tags.Substring(position + 4, 2);
                // The declared byte count is doubled to give hex characters, then capped at what
                // remains. A last tag that declares more than is left takes the rest instead of
                // throwing: "DF0105AB" declares 5 bytes (10 characters) but has 2 left, so its
                // data is "AB".
                var dataLength = Math.Min(2 * int.Parse(length, NumberStyles.HexNumber), tags.Length - position - 6);
                var data = tags.Substring(position + 6, dataLength);
                tagsList.Add(new TlvTag(tag, length, data));
                // The next tag starts right after this tag's data, so any text between tags is
                // read as the next tag.
                position += 6 + dataLength;
            }
            return tagsList;
        }
    }
}
