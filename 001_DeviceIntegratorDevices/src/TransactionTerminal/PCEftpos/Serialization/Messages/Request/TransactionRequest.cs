/*
 * Builds command 'M' transaction requests for purchases and refunds. The constructor is private,
 * so requests come only from CreatePurchase and CreateRefund. These set the sub-code, merchant,
 * type, training flag, purchase amount and reference number, and leave every other field at its
 * blank or zero default. Declared widths sum to 161, so Length renders "0161" whatever values are
 * set.
 */
using System.Globalization;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Request
{
    [PCEftposMessage('M')]
    public sealed class TransactionRequest : RequestBase
    {
        /// <summary>
        /// Transaction type written by CreateRefund; purchases use "P".
        /// </summary>
        private const string REFUND_TYPE = "R";
        /// <summary>
        /// Values written to the one-character training-mode field.
        /// </summary>
        private const string TRUE = "1";
        private const string FALSE = "0";

        [SerializeField(5, 2)]
        public string Merchant { get; }

        [SerializeField(6, 1)]
        public string TxnType { get; }

        [SerializeField(7, 1)]
        public string TrainingMode { get; }

        [SerializeField(8, 1)]
        public string EnableTipping { get; }

        [SerializeField(9, 9)]
        public string AmountCash { get; }

        [SerializeField(10, 9)]
        public string AmountPurchase { get; }

        [SerializeField(11, 6)]
        public string AuthNumber { get; }

        /// <summary>
        /// Width 16 matches the references the transaction number generator produces.
        /// </summary>
        [SerializeField(12, 16)]
        public string TxnReferenceNumber { get; }

        [SerializeField(13, 1)]
        public string ReceiptAutoPrint { get; }

        [SerializeField(14, 1)]
        public string CutReceipt { get; }

        [SerializeField(15, 1)]
        public string CardNumberSource { get; }

        [SerializeField(16, 20)]
        public string CardNumber { get; }

        [SerializeField(17, 4)]
        public string ExpiryDate { get; }

        [SerializeField(18, 40)]
        public string Track2Details { get; }

        [SerializeField(19, 1)]
        public string AccountType { get; }

        [SerializeField(20, 2)]
        public string App { get; }

        [SerializeField(21, 12)]
        public string RRN { get; }

        [SerializeField(22, 3)]
        public string CurrencyCode { get; }

        [SerializeField(23, 1)]
        public string OriginalTxnType { get; }

        [SerializeField(24, 6)]
        public string Date { get; }

        [SerializeField(25, 6)]
        public string Time { get; }

        [SerializeField(26, 8)]
        public string Reserved { get; }

        [SerializeField(27, 3)]
        public string PurchaseAnalysisDataSize { get; }

        /// <summary>
        /// Width 0, so this field never adds to Length; the size field before it defaults to "000".
        /// </summary>
        [SerializeField(28, 0)]
        public string PurchaseAnalysisData { get; }

        /// <summary>
        /// Most defaults are blanks or zeros of their field's width, so unset fields still fill
        /// their positions in the joined string.
        /// </summary>
        private TransactionRequest(string subCode = "0", string merchant = "00", string txnType = "P",
            string trainingMode = "0", string enableTipping = "0", string amountCash = "000000000",
            string amountPurchase = "0000000000", string authNumber = "000000", string txnReferenceNumber = "0000000000000000", string receiptAutoPrint = "0",
            string cutReceipt = "0", string cardNumberSource = " ", string cardNumber = "                    ",
            string expiryDate = "    ", string track2Details = "                                        ", string accountType = " ",
            string app = "00", string rrn = "            ", string currencyCode = "   ", string originalTxnType = " ", string date = "      ",
            string time = "      ",  string reserved = "        ", string purchaseAnalysisDataSize = "000", string purchaseAnalysisData = "")
            : base(subCode)
        {
            Merchant = merchant;
            TxnType = txnType;
            TrainingMode = trainingMode;
            EnableTipping = enableTipping;
            AmountCash = amountCash;
            AmountPurchase = amountPurchase;
            AuthNumber = authNumber;
            TxnReferenceNumber = txnReferenceNumber;
            ReceiptAutoPrint = receiptAutoPrint;
            CutReceipt = cutReceipt;
            CardNumberSource = cardNumberSource;
            CardNumber = cardNumber;
            ExpiryDate = expiryDate;
            Track2Details = track2Details;
            AccountType = accountType;
            App = app;
            RRN = rrn;
            CurrencyCode = currencyCode;
            OriginalTxnType = originalTxnType;
            Date = date;
            Time = time;
            Reserved = reserved;
            PurchaseAnalysisDataSize = purchaseAnalysisDataSize;
            PurchaseAnalysisData = purchaseAnalysisData;
        }

        /// <summary>
        /// Sub-code, merchant, type and training mode are passed by position; amount and reference
        /// are passed by name, so every field between them keeps its default. The reference is
        /// passed through unchanged, so it must already be 16 characters to fill its field exactly.
        /// </summary>
        public static TransactionRequest CreatePurchase(TransactionDto dto, string transactionReferenceNumber, bool isTraining)
        {
            var subCode = "0";
            var merchant = "00";
            var txnType = "P";
            var txnReferenceNumber = transactionReferenceNumber;
            var amountPurchase = FormatAmount(dto.Amount);

            return new TransactionRequest(subCode, merchant, txnType, isTraining ? TRUE : FALSE, amountPurchase: amountPurchase,
                txnReferenceNumber: txnReferenceNumber);
        }

        /// <summary>
        /// Same as CreatePurchase, except that the type is "R" and the amount comes from the refund
        /// request; no original-transaction fields are filled in.
        /// </summary>
        public static TransactionRequest CreateRefund(RefundRequest request, string transactionReferenceNumber, bool isTraining)
        {
            var subCode = "0";
            var merchant = "00";
            var txnType = REFUND_TYPE;
            var txnReferenceNumber = transactionReferenceNumber;
            var amountPurchase = FormatAmount(request.Amount);

            return new TransactionRequest(subCode, merchant, txnType, isTraining ? TRUE : FALSE, amountPurchase: amountPurchase,
                txnReferenceNumber: txnReferenceNumber);
        }

        /// <summary>
        /// Converts the amount to whole cents, truncating any fraction, and left-pads it with zeros
        /// to nine digits. Example: 25.50 gives 2550 and "000002550"; 12.345 gives 1234.5, which is
        /// cut to 1234.
        /// </summary>
        private static string FormatAmount(decimal amount) => ((int)(amount*100)).ToString(CultureInfo.InvariantCulture).PadLeft(9, '0');
    }
}
