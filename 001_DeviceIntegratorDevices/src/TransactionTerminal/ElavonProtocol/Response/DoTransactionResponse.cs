/*
 * Turns a terminal reply body into an OutputTransactionData. The inherited ExtractTags splits the
 * body into TLV tags, each tag is dispatched on the integer read from its Command bytes, and one
 * private setter per field decodes the tag's Content. Most setters decode Content as ASCII text
 * and store it unchanged. Seven keep only its first byte as a number, and two parse the text as an
 * integer and cast it to an enum. Identifiers that match no case are skipped, and a repeated
 * identifier overwrites the earlier value.
 */
using System;
using System.Collections.Generic;
using DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Dto;

namespace DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Response
{    public class DoTransactionResponse : BaseElavonResponse<OutputTransactionData>
    {
        /// <summary>
        /// Exceptions from any setter except the invoice number case leave this method, so one
        /// malformed tag loses the whole result. GetLastTransactionExecutor catches such an
        /// exception, logs it and returns its DiagRequestOut = 1 fallback.
        /// </summary>
        public override OutputTransactionData ParseResponse(byte[] response)
        {
            IList<TlvTag> tags = ExtractTags(response);
            // Any field whose tag is absent from the reply keeps the default that
            // OutputTransactionData gives it.
            OutputTransactionData transactionData = new OutputTransactionData();
            // Tags are applied in the order ExtractTags returns them. The order matters only when
            // an identifier appears twice, and then the last tag wins.
            foreach (TlvTag t in tags)
            {
                // The identifier is BitConverter.ToInt32 over the first four bytes of Command in
                // the machine's byte order. A Command shorter than four bytes throws here. The
                // switch has no default branch, so an identifier outside the listed cases changes
                // nothing.
                switch (BitConverter.ToInt32(t.Command, 0))
                {
                    case 131072:
                        //MessageNumber
                        SetEftMessageNumber(t.Content, transactionData);
                        break;

                    // The status text must be decimal digits; SetEftTransactionStatus parses it,
                    // and any other text throws out of ParseResponse.
                    case 131086:
                        //TransactionStatus
                        SetEftTransactionStatus(t.Content, transactionData);
                        break;

                    // Parsed to an integer and cast to the EntryMethodOut enum, with the same
                    // parse rules as the transaction status.
                    case 131087:
                        //EntryMethod
                        SetEftEntryMethod(t.Content, transactionData);
                        break;

                    case 65538:
                        //AcquirerMerchantId
                        SetEftAcquirerMerchantId(t.Content, transactionData);
                        break;

                    case 131088:
                        //DateTime
                        SetEftSetTxnDate(t.Content, transactionData);
                        break;

                    case 131089:
                        //CardSchemeName
                        SetCardSchemeName(t.Content, transactionData);
                        break;

                    // The card number goes through the same plain ASCII decoding as every other
                    // text tag, with no reformatting.
                    case 131090:
                        //PAN
                        SetPan(t.Content, transactionData);
                        break;

                    case 131091:
                        //StartDate
                        SetStartDate(t.Content, transactionData);
                        break;

                    case 131092:
                        //ExpiryDate
                        SetExpiryDate(t.Content, transactionData);
                        break;

                    case 131093:
                        //AuthorisationCode
                        SetAuthorizationCode(t.Content, transactionData);
                        break;

                    case 131094:
                        //AcquirerResponseCode
                        SetAcquirerResponse(t.Content, transactionData);
                        break;

                    case 65539:
                        //MerchantName
                        SetMerchantName(t.Content, transactionData);
                        break;

                    case 65540:
                        //MerchantAddress1
                        SetMerchantAddress1(t.Content, transactionData);
                        break;

                    case 65541:
                        //MerchantAddress2
                        SetMerchantAddress2(t.Content, transactionData);
                        break;

                    case 65542:
                        //MerchantAddress3
                        SetMerchantAddress3(t.Content, transactionData);
                        break;

                    case 65543:
                        //MerchantAddress4
                        SetMerchantAddress4(t.Content, transactionData);
                        break;

                    // The currency code and its exponent arrive as separate tags. The code is
                    // stored as text and the exponent as a raw byte, and the parser does not
                    // combine them.
                    case 131095:
                        //TransactionCurrencyCode
                        SetTxnCurrencyCode(t.Content, transactionData);
                        break;

                    case 131096:
                        //TransactionCurrencyExp
                        SetTxnCurrencyExp(t.Content, transactionData);
                        break;

                    case 131097:
                        //CardCurrencyCode
                        SetCardCurrencyCode(t.Content, transactionData);
                        break;

                    case 131098:
                        //CardCurrencyExp
                        SetCardCurrencyExp(t.Content, transactionData);
                        break;

                    // The total amount is stored as received text; no scaling by any exponent tag
                    // happens during parsing.
                    case 131099:
                        //TotalAmount
                        SetTotalAmount(t.Content, transactionData);
                        break;

                    case 131100:
                        //AdditionalAmount
                        SetAdditionalAmount(t.Content, transactionData);
                        break;

                    case 131101:
                        //EMVCardExpiryDate
                        SetEmvCardExpDate(t.Content, transactionData);
                        break;

                    case 131102:
                        //AppEffectiveDate
                        SetAppEffectiveDate(t.Content, transactionData);
                        break;

                    case 131103:
                        //AID
                        SetAid(t.Content, transactionData);
                        break;

                    case 131104:
                        //AppPreferrefName
                        SetAppPrefferrefName(t.Content, transactionData);
                        break;

                    case 131105:
                        //AppLabel
                        SetAppLabel(t.Content, transactionData);
                        break;

                    case 65544:
                        //TerminalId
                        SetTerminalId(t.Content, transactionData);
                        break;

                    case 131106:
                        //EmvTxnType
                        SetEmvTxnType(t.Content, transactionData);
                        break;

                    case 131107:
                        //AppCryptogram
                        SetAppCryptogram(t.Content, transactionData);
                        break;

                    case 131108:
                        //Rrn
                        SetRrn(t.Content, transactionData);
                        break;

                    case 131109:
                        //BatchNumber
                        SetBatchNumber(t.Content, transactionData);
                        break;

                    // Only this case is wrapped in try/catch. An exception from the invoice setter
                    // is logged through BaseElavonResponse.Logger, and the loop goes on to the
                    // next tag, leaving InvoiceNumberOut unchanged.
                    case 131082:
                        //InvoiceNumber
                        try
                        {
                        SetInvoiceNumber(t.Content, transactionData);
                        }
                        catch (Exception e)
                        {
                            BaseElavonResponse.Logger.Error(e, e.Message);
                        }
                        break;

                    case 131110:
                        //CustomLine1
                        SetCustomLine1(t.Content, transactionData);
                        break;

                    case 131111:
                        //CustomLine2
                        SetCustomLine2(t.Content, transactionData);
                        break;

                    case 131112:
                        //CustomLine3
                        SetCustomLine3(t.Content, transactionData);
                        break;

                    case 131113:
                        //CustomLine4
                        SetCustomLine4(t.Content, transactionData);
                        break;

                    // This flag, like the other single-byte tags, throws on an empty Content
                    // because its setter reads command[0] directly.
                    case 131114:
                        //IsDccTxn
                        SetIsDccTxn(t.Content, transactionData);
                        break;

                    case 131115:
                        //DccAmount
                        SetDccAmount(t.Content, transactionData);
                        break;

                    case 131116:
                        //ConversionRate
                        SetConversionRate(t.Content, transactionData);
                        break;

                    case 131117:
                        //ExponentApplied
                        SetExponentApplied(t.Content, transactionData);
                        break;

                    case 131118:
                        //FxMarkUp
                        SetFxMarkUp(t.Content, transactionData);
                        break;

                    case 131119:
                        //PanSequenceNumber
                        SetPanSequenceNumber(t.Content, transactionData);
                        break;

                    case 65545:
                        //AcquirerName
                        SetAcquirerName(t.Content, transactionData);
                        break;

                    case 65546:
                        //Commission
                        SetCommission(t.Content, transactionData);
                        break;

                    case 65547:
                        //TerminalCountryCode
                        SetTerminalCountryCode(t.Content, transactionData);
                        break;

                    // This case has no label comment; its setter stores the ASCII text in
                    // TerminalCurrencyCodeOut.
                    case 65548:
                        SetTerminalCurrencyCode(t.Content, transactionData);
                        break;

                    case 65549:
                        //TerminalCurrencyExp
                        SetTerminalCurrencyExponent(t.Content, transactionData);
                        break;

                    case 131083:
                        //CashierId
                        SetCashierId(t.Content, transactionData);
                        break;

                    case 131162:
                        //TableId
                        SetTableId(t.Content, transactionData);
                        break;

                    case 131120:
                        //CardholderName
                        SetCardholderName(t.Content, transactionData);
                        break;

                    case 131121:
                        //AvailableBalance
                        SetAvailableBalance(t.Content, transactionData);
                        break;

                    case 131125:
                        //ApplicationId
                        SetApplicationId(t.Content, transactionData);
                        break;

                    case 131085:
                        //PreAuthRefNum
                        SetPreAuthRefNumber(t.Content, transactionData);
                        break;

                    case 131122:
                        //TaxFreeRequired
                        SetIsTaxFreeRequired(t.Content, transactionData);
                        break;

                    case 131123:
                        //ExchangeRateUpdateRequired
                        SetIsExchRateUpdateRequired(t.Content, transactionData);
                        break;

                    case 131124:
                        //HostText
                        SetHostText(t.Content, transactionData);
                        break;

                    case 131164:
                        //CommercialCodeData
                        SetCommercialCodeData(t.Content, transactionData);
                        break;

                    case 131165:
                        //DonationAmount
                        SetDonationAmount(t.Content, transactionData);
                        break;

                    case 131154:
                        //AvsResponse
                        SetAvsResponse(t.Content, transactionData);
                        break;

                    case 131169:
                        //PartialAmount
                        SetPartialAmount(t.Content, transactionData);
                        break;
                    }
            }

            // Returned even when no tag matched, in which case every field holds its default
            // value.
            return transactionData;
        }

        /// <summary>
        /// Decodes the whole Content as ASCII. Bytes above 0x7F come out as '?', and an empty
        /// Content gives an empty string.
        /// </summary>
        private void SetInvoiceNumber(byte[] command, OutputTransactionData result)
        {
            string invoiceNumber = System.Text.Encoding.ASCII.GetString(command);
            result.InvoiceNumberOut = invoiceNumber;
        }

        /// <summary>
        /// The amount stays text exactly as sent; for example, the bytes '1','5','0' give "150". No
        /// numeric parsing happens.
        /// </summary>
        private void SetPartialAmount(byte[] command, OutputTransactionData result)
        {
            string partialAmount = System.Text.Encoding.ASCII.GetString(command);
            result.PartialAuthAmountOut = partialAmount;
        }

        /// <summary>
        /// Zero bytes in Content are kept as '\0' characters inside the string instead of ending
        /// it, so padding stays in AVSResponseOut.
        /// </summary>
        private void SetAvsResponse(byte[] command, OutputTransactionData result)
        {
            string avsResponse = System.Text.Encoding.ASCII.GetString(command);
            result.AVSResponseOut = avsResponse;
        }

        /// <summary>
        /// Like the other amount tags, the donation amount is kept as the received ASCII string
        /// rather than converted to a number.
        /// </summary>
        private void SetDonationAmount(byte[] command, OutputTransactionData result)
        {
            string donationAmount = System.Text.Encoding.ASCII.GetString(command);
            result.DonationAmountOut = donationAmount;
        }

        /// <summary>
        /// The whole Content is decoded into CommercialCodeDataOut with no length check or
        /// trimming.
        /// </summary>
        private void SetCommercialCodeData(byte[] command, OutputTransactionData result)
        {
            string commercialCodeData = System.Text.Encoding.ASCII.GetString(command);
            result.CommercialCodeDataOut = commercialCodeData;
        }

        /// <summary>
        /// The host message is decoded as ASCII, so any byte above 0x7F in it becomes '?'.
        /// </summary>
        private void SetHostText(byte[] command, OutputTransactionData result)
        {
            string hostText = System.Text.Encoding.ASCII.GetString(command);
            result.HostTextOut = hostText;
        }

        /// <summary>
        /// Takes the flag from the first byte as a raw number; for example, Content {0x01} gives 1.
        /// Further bytes are ignored, and an empty Content throws IndexOutOfRangeException out of
        /// ParseResponse.
        /// </summary>
        private void SetIsExchRateUpdateRequired(byte[] command, OutputTransactionData result)
        {
            result.IsExchangeRateUpdateRequiredOut = command[0];
        }

        /// <summary>
        /// Follows the same single-byte rule: only command[0] is stored, and bytes after it are
        /// dropped.
        /// </summary>
        private void SetIsTaxFreeRequired(byte[] command, OutputTransactionData result)
        {
            result.IsTaxFreeRequiredOut = command[0];
        }

        /// <summary>
        /// The reference is kept as text, so leading zeros such as those in "000123" survive.
        /// </summary>
        private void SetPreAuthRefNumber(byte[] command, OutputTransactionData result)
        {
            string preAuthRefNumber = System.Text.Encoding.ASCII.GetString(command);
            result.PreAuthRefNumOut = preAuthRefNumber;
        }

        /// <summary>
        /// Writes ApplicationIDOut, which is separate from AIDOut filled by SetAid.
        /// </summary>
        private void SetApplicationId(byte[] command, OutputTransactionData result)
        {
            string applicationId = System.Text.Encoding.ASCII.GetString(command);
            result.ApplicationIDOut = applicationId;
        }

        /// <summary>
        /// The balance is kept as text and not parsed; an empty Content leaves an empty string
        /// rather than null.
        /// </summary>
        private void SetAvailableBalance(byte[] command, OutputTransactionData result)
        {
            string availableBalance = System.Text.Encoding.ASCII.GetString(command);
            result.AvailableBalanceOut = availableBalance;
        }

        /// <summary>
        /// The name is decoded as ASCII, so a letter sent as a two-byte UTF-8 sequence becomes two
        /// '?' characters.
        /// </summary>
        private void SetCardholderName(byte[] command, OutputTransactionData result)
        {
            string cardholderName = System.Text.Encoding.ASCII.GetString(command);
            result.CardholderNameOut = cardholderName;
        }

        /// <summary>
        /// Stored as received, without trimming or validation.
        /// </summary>
        private void SetTableId(byte[] command, OutputTransactionData result)
        {
            string tableId = System.Text.Encoding.ASCII.GetString(command);
            result.TableIdentifierOut = tableId;
        }

        /// <summary>
        /// Stored as received in CashierIDOut, without trimming or validation.
        /// </summary>
        private void SetCashierId(byte[] command, OutputTransactionData result)
        {
            string cashierId = System.Text.Encoding.ASCII.GetString(command);
            result.CashierIDOut = cashierId;
        }

        /// <summary>
        /// The exponent is the raw first byte: {0x02} gives 2. The ASCII character '2' would give
        /// 50, because no text decoding happens here.
        /// </summary>
        private void SetTerminalCurrencyExponent(byte[] command, OutputTransactionData result)
        {
            result.TerminalCurrencyExpOut = command[0];
        }

        /// <summary>
        /// The code is kept as a string, so a three-digit code with leading zeros keeps them.
        /// </summary>
        private void SetTerminalCurrencyCode(byte[] command, OutputTransactionData result)
        {
            string terminalCurrencyCode = System.Text.Encoding.ASCII.GetString(command);
            result.TerminalCurrencyCodeOut = terminalCurrencyCode;
        }

        /// <summary>
        /// Stored as text, with the same decoding and no validation against any code list.
        /// </summary>
        private void SetTerminalCountryCode(byte[] command, OutputTransactionData result)
        {
            string terminalCountryCode = System.Text.Encoding.ASCII.GetString(command);
            result.TerminalCountryCodeOut = terminalCountryCode;
        }

        /// <summary>
        /// Kept as ASCII text; this parser does no arithmetic on it.
        /// </summary>
        private void SetCommission(byte[] command, OutputTransactionData result)
        {
            string commission = System.Text.Encoding.ASCII.GetString(command);
            result.CommissionOut = commission;
        }

        private void SetAcquirerName(byte[] command, OutputTransactionData result)
        {
            string acquirerName = System.Text.Encoding.ASCII.GetString(command);
            result.AcquirerNameOut = acquirerName;
        }

        /// <summary>
        /// Kept as text, so a value like "01" keeps its leading zero.
        /// </summary>
        private void SetPanSequenceNumber(byte[] command, OutputTransactionData result)
        {
            string panSequenceNumber = System.Text.Encoding.ASCII.GetString(command);
            result.PANSequenceNumberOut = panSequenceNumber;
        }

        /// <summary>
        /// The mark-up stays a string; this setter applies no scale or exponent to it.
        /// </summary>
        private void SetFxMarkUp(byte[] command, OutputTransactionData result)
        {
            string fxMarkUp = System.Text.Encoding.ASCII.GetString(command);
            result.FXMarkupOut = fxMarkUp;
        }

        /// <summary>
        /// Stored as a single raw byte like the other exponents; an empty Content throws.
        /// </summary>
        private void SetExponentApplied(byte[] command, OutputTransactionData result)
        {
            result.FXExponentAppliedOut = command[0];
        }

        /// <summary>
        /// The rate is stored as the received ASCII string. Because it is not parsed as a decimal,
        /// the current culture cannot affect it.
        /// </summary>
        private void SetConversionRate(byte[] command, OutputTransactionData result)
        {
            string conversionRate = System.Text.Encoding.ASCII.GetString(command);
            result.ConversionRateOut = conversionRate;
        }

        /// <summary>
        /// The converted amount is kept as text, just like TotalAmountOut.
        /// </summary>
        private void SetDccAmount(byte[] command, OutputTransactionData result)
        {
            string dccAmount = System.Text.Encoding.ASCII.GetString(command);
            result.DCCAmountOut = dccAmount;
        }

        /// <summary>
        /// The raw first byte is stored, so {0x00} gives 0 and {0x01} gives 1; any bytes after the
        /// first are ignored.
        /// </summary>
        private void SetIsDccTxn(byte[] command, OutputTransactionData result)
        {
            result.IsDCCTransactionOut = command[0];
        }

        private void SetCustomLine4(byte[] command, OutputTransactionData result)
        {
            string customLine4 = System.Text.Encoding.ASCII.GetString(command);
            result.CustomLine4Out = customLine4;
        }

        private void SetCustomLine3(byte[] command, OutputTransactionData result)
        {
            string customLine3 = System.Text.Encoding.ASCII.GetString(command);
            result.CustomLine3Out = customLine3;
        }

        private void SetCustomLine2(byte[] command, OutputTransactionData result)
        {
            string customLine2 = System.Text.Encoding.ASCII.GetString(command);
            result.CustomLine2Out = customLine2;
        }

        private void SetCustomLine1(byte[] command, OutputTransactionData result)
        {
            string customLine1 = System.Text.Encoding.ASCII.GetString(command);
            result.CustomLine1Out = customLine1;
        }

        /// <summary>
        /// Kept as text, so leading zeros in the batch number are preserved.
        /// </summary>
        private void SetBatchNumber(byte[] command, OutputTransactionData result)
        {
            string batchNumber = System.Text.Encoding.ASCII.GetString(command);
            result.BatchNumberOut = batchNumber;
        }

        /// <summary>
        /// Kept as text in RetrievalReferenceNumOut, with leading zeros preserved.
        /// </summary>
        private void SetRrn(byte[] command, OutputTransactionData result)
        {
            string rrn = System.Text.Encoding.ASCII.GetString(command);
            result.RetrievalReferenceNumOut = rrn;
        }

        /// <summary>
        /// Content is decoded as ASCII. Only content that is already text survives intact, because
        /// any byte above 0x7F becomes '?'.
        /// </summary>
        private void SetAppCryptogram(byte[] command, OutputTransactionData result)
        {
            string appCryptogram = System.Text.Encoding.ASCII.GetString(command);
            result.AppCryptogramOut = appCryptogram;
        }

        /// <summary>
        /// Stored as the received text, not as a number or enum.
        /// </summary>
        private void SetEmvTxnType(byte[] command, OutputTransactionData result)
        {
            string emvTxnType = System.Text.Encoding.ASCII.GetString(command);
            result.EMVTransactionTypeOut = emvTxnType;
        }

        /// <summary>
        /// Written to TerminalIdentifierOut unchanged.
        /// </summary>
        private void SetTerminalId(byte[] command, OutputTransactionData result)
        {
            string terminalId = System.Text.Encoding.ASCII.GetString(command);
            result.TerminalIdentifierOut = terminalId;
        }

        /// <summary>
        /// Stored unchanged; no fallback to the preferred name happens here.
        /// </summary>
        private void SetAppLabel(byte[] command, OutputTransactionData result)
        {
            string appLabel = System.Text.Encoding.ASCII.GetString(command);
            result.AppLabelOut = appLabel;
        }

        /// <summary>
        /// The result goes to AppPreferredNameOut.
        /// </summary>
        private void SetAppPrefferrefName(byte[] command, OutputTransactionData result)
        {
            string appPrefferrefName = System.Text.Encoding.ASCII.GetString(command);
            result.AppPreferredNameOut = appPrefferrefName;
        }

        /// <summary>
        /// Decoded as ASCII text; this setter does no hex conversion.
        /// </summary>
        private void SetAid(byte[] command, OutputTransactionData result)
        {
            string aid = System.Text.Encoding.ASCII.GetString(command);
            result.AIDOut = aid;
        }

        /// <summary>
        /// The date is kept as text. Because no date parsing happens, an unusual format cannot
        /// throw here.
        /// </summary>
        private void SetAppEffectiveDate(byte[] command, OutputTransactionData result)
        {
            string appEffectiveDate = System.Text.Encoding.ASCII.GetString(command);
            result.AppEffectiveDateOut = appEffectiveDate;
        }

        /// <summary>
        /// Kept as text, separate from ExpiryDateOut, which SetExpiryDate fills from another tag.
        /// </summary>
        private void SetEmvCardExpDate(byte[] command, OutputTransactionData result)
        {
            string emvCardExpDate = System.Text.Encoding.ASCII.GetString(command);
            result.EMVCardExpiryDateOut = emvCardExpDate;
        }

        /// <summary>
        /// The additional amount is kept as text, with no parsing or scaling.
        /// </summary>
        private void SetAdditionalAmount(byte[] command, OutputTransactionData result)
        {
            string additionalAmount = System.Text.Encoding.ASCII.GetString(command);
            result.AdditionalAmountOut = additionalAmount;
        }

        /// <summary>
        /// The total is kept as received; for example, Content "001000" stays "001000" with its
        /// leading zeros.
        /// </summary>
        private void SetTotalAmount(byte[] command, OutputTransactionData result)
        {
            string totalAmount = System.Text.Encoding.ASCII.GetString(command);
            result.TotalAmountOut = totalAmount;
        }

        /// <summary>
        /// A single raw byte, like the other exponent tags; an empty Content throws.
        /// </summary>
        private void SetCardCurrencyExp(byte[] command, OutputTransactionData result)
        {
            result.CardCurrencyExpOut = command[0];
        }

        /// <summary>
        /// The card currency code is kept as text and is independent of TransactionCurrencyCodeOut.
        /// </summary>
        private void SetCardCurrencyCode(byte[] command, OutputTransactionData result)
        {
            string cardCurrencyCode = System.Text.Encoding.ASCII.GetString(command);
            result.CardCurrencyCodeOut = cardCurrencyCode;
        }

        /// <summary>
        /// Only the first byte is kept, as a number rather than a character.
        /// </summary>
        private void SetTxnCurrencyExp(byte[] command, OutputTransactionData result)
        {
            result.TransactionCurrencyExpOut = command[0];
        }

        /// <summary>
        /// Kept as text with its leading zeros.
        /// </summary>
        private void SetTxnCurrencyCode(byte[] command, OutputTransactionData result)
        {
            string transactionCurrencyCode = System.Text.Encoding.ASCII.GetString(command);
            result.TransactionCurrencyCodeOut = transactionCurrencyCode;
        }

        private void SetMerchantAddress4(byte[] command, OutputTransactionData result)
        {
            string merchantAddress4 = System.Text.Encoding.ASCII.GetString(command);
            result.MerchantAddress4Out = merchantAddress4;
        }

        private void SetMerchantAddress3(byte[] command, OutputTransactionData result)
        {
            string merchantAddress3 = System.Text.Encoding.ASCII.GetString(command);
            result.MerchantAddress3Out = merchantAddress3;
        }

        private void SetMerchantAddress2(byte[] command, OutputTransactionData result)
        {
            string merchantAddress2 = System.Text.Encoding.ASCII.GetString(command);
            result.MerchantAddress2Out = merchantAddress2;
        }

        private void SetMerchantAddress1(byte[] command, OutputTransactionData result)
        {
            string merchantAddress1 = System.Text.Encoding.ASCII.GetString(command);
            result.MerchantAddress1Out = merchantAddress1;
        }

        /// <summary>
        /// Stored as received, without trimming.
        /// </summary>
        private void SetMerchantName(byte[] command, OutputTransactionData result)
        {
            string merchantName = System.Text.Encoding.ASCII.GetString(command);
            result.MerchantNameOut = merchantName;
        }

        /// <summary>
        /// Kept as text, so alphanumeric codes pass through unchanged.
        /// </summary>
        private void SetAuthorizationCode(byte[] command, OutputTransactionData result)
        {
            string authorizationCode = System.Text.Encoding.ASCII.GetString(command);
            result.AuthorisationCodeOut = authorizationCode;
        }

        /// <summary>
        /// Kept as text in AcquirerResponseCodeOut.
        /// </summary>
        private void SetAcquirerResponse(byte[] command, OutputTransactionData result)
        {
            string acquirerResponse = System.Text.Encoding.ASCII.GetString(command);
            result.AcquirerResponseCodeOut = acquirerResponse;
        }

        /// <summary>
        /// The expiry date stays text with no date parsing, so any format passes through.
        /// </summary>
        private void SetExpiryDate(byte[] command, OutputTransactionData result)
        {
            string expiryDate = System.Text.Encoding.ASCII.GetString(command);
            result.ExpiryDateOut = expiryDate;
        }

        /// <summary>
        /// The start date stays text, like the expiry date.
        /// </summary>
        private void SetStartDate(byte[] command, OutputTransactionData result)
        {
            string startDate = System.Text.Encoding.ASCII.GetString(command);
            result.StartDateOut = startDate;
        }

        /// <summary>
        /// The card number is stored as whatever text the tag holds, unchanged.
        /// </summary>
        private void SetPan(byte[] command, OutputTransactionData result)
        {
            string pan = System.Text.Encoding.ASCII.GetString(command);
            result.PANOut = pan;
        }

        private void SetCardSchemeName(byte[] command, OutputTransactionData result)
        {
            string cardSchemeName = System.Text.Encoding.ASCII.GetString(command);
            result.CardSchemeNameOut = cardSchemeName;
        }

        /// <summary>
        /// The date-time stays a string in DateTimeOut; it is not converted to DateTime, so no
        /// format or culture rules apply.
        /// </summary>
        private void SetEftSetTxnDate(byte[] command, OutputTransactionData result)
        {
            string dateTime = System.Text.Encoding.ASCII.GetString(command);
            result.DateTimeOut = dateTime;
        }

        /// <summary>
        /// Stored unchanged in AcquirerMerchantIDOut.
        /// </summary>
        private void SetEftAcquirerMerchantId(byte[] command, OutputTransactionData result)
        {
            string acquirerMerchantId = System.Text.Encoding.ASCII.GetString(command);
            result.AcquirerMerchantIDOut = acquirerMerchantId;
        }

        /// <summary>
        /// Parses the ASCII text as an integer and casts it to EntryMethodOut; for example, "2"
        /// gives the member with value 2. int.Parse throws FormatException on non-numeric text and
        /// OverflowException beyond Int32, and a number with no defined member is stored anyway.
        /// </summary>
        private void SetEftEntryMethod(byte[] command, OutputTransactionData result)
        {
            var entryMethodString = System.Text.Encoding.ASCII.GetString(command);
            result.EntryMethodOut = (global::DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Dto.EntryMethodOut)int.Parse(entryMethodString);
        }

        /// <summary>
        /// Uses the same parse-and-cast rules for TransactionStatusOut; an empty Content fails
        /// int.Parse and throws out of ParseResponse.
        /// </summary>
        private void SetEftTransactionStatus(byte[] command, OutputTransactionData result)
        {
            var transactionStatusString = System.Text.Encoding.ASCII.GetString(command);
            result.TransactionStatusOut = (TransactionStatusOut)int.Parse(transactionStatusString);
        }

        /// <summary>
        /// The message number is kept as text rather than parsed.
        /// </summary>
        private void SetEftMessageNumber(byte[] command, OutputTransactionData result)
        {
            string messageNumber = System.Text.Encoding.ASCII.GetString(command);
            result.MessageNumberOut = messageNumber;
        }
    }
}
