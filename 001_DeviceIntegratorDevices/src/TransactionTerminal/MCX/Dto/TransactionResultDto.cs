/*
 * Holds the fields of one terminal transaction reply and derives from them the outcome the rest of
 * the system reads. Status and success follow from two codes: the function status of the exchange
 * and the transaction result code. So Success with TransactionInterruptedByUser counts as
 * NotAuthorised and fails VerifyIsSuccess. The object is also bound to the confirmation report,
 * and a list of them to the end-day report.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;


namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Dto
{
    public class TransactionResultDto : ITransactionResult
    {
        public ResponseCode McxFunctionStatus { get; set; }
        public TransactionResultCode TransactionResultCode { get; set; }
        public long TransactionNumber { get; set; }
        public string AuthorizationCode { get; set; }
        public string Message { get; set; }
        public string MerchantId { get; set; }
        public string CardNumber { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string CardsetName { get; set; }
        public long TerminalId { get; set; }
        public string AuthorizationRequestMessageNumber { get; set; }
        public long AuthorizationCodeSource { get; set; }
        public decimal TransactionAmount { get; set; }
        public long TransactionAmountInTerminalCurrency { get; set; }
        public string TransactionReferenceNumber { get; set; }
        public string TransactionCurrency { get; set; }
        public string TerminalCurrency { get; set; }
        public string CardToken { get; set; }
        public string CardholderAuthorizationMethod { get; set; }
        public string ReaderUsed { get; set; }
        public string PAN { get; set; }
        public string EncryptedPAN { get; set; }
        public string AID { get; set; }
        public string ATC { get; set; }
        public string TC { get; set; }

        /// <summary>
        /// Reports the full transaction amount as collected, with no separate collected figure.
        /// </summary>
        public decimal CollectedAmount => TransactionAmount;

        /// <summary>
        /// Success is Authorised only when the transaction was accepted, and NotAuthorised otherwise;
        /// codes other than Success, GenericError and SecurityBreach map to Unknown.
        /// </summary>
        public TransactionStatusOut TransactionStatusOut
        {
            get
            {
                switch (McxFunctionStatus)
                {
                    case ResponseCode.Success:
                        return TransactionResultCode == TransactionResultCode.TransactionAccepted
                            ? TransactionStatusOut.Authorised
                            : TransactionStatusOut.NotAuthorised;
                    // GenericError maps to NotProcessed, unlike SecurityBreach, which maps to
                    // NotAuthorised like a declined transaction.
                    case ResponseCode.GenericError:
                        return TransactionStatusOut.NotProcessed;
                    case ResponseCode.SecurityBreach:
                        return TransactionStatusOut.NotAuthorised;
                    default:
                        return TransactionStatusOut.Unknown;
                }
            }
        }

        public string GetPaymentNumber()
        {
            // The reference number serves as the payment number, so it is null when the reply set
            // none.
            return TransactionReferenceNumber;
        }

        public bool VerifyIsSuccess()
        {
            // This is the same condition under which TransactionStatusOut returns Authorised.
            return McxFunctionStatus == ResponseCode.Success
                   && TransactionResultCode == TransactionResultCode.TransactionAccepted;
        }

        public IOptional<CreditCardInfo> CreditCardInfo
        {
            get
            {
                // Card info exists only when a non-blank card set name was received, and its
                // second argument is always empty.
                if (!string.IsNullOrWhiteSpace(CardsetName))
                {
                    return new Some<CreditCardInfo>(new CreditCardInfo(CardsetName, string.Empty));
                }

                return new None<CreditCardInfo>();
            }
        }

        public TerminalReceipt TerminalReceipt { get; }
    }
}
