/*
 * Describes the transaction reply with command code 'M'. It holds success and response fields,
 * transaction type and account, three 9-digit amounts, authorisation code, reference, STAN,
 * merchant and terminal identifiers, dates, card type, PAN, track 2, RRN, flags, two balances and
 * a size-prefixed purchase analysis block. The shared base deserializer cuts the fixed part, 262
 * characters including the 7-character header, at offsets that follow from each width in Order.
 * TransactionResult then reads the amount, reference, card type, PAN and success flag from it.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Responses;

[PCEftposMessage('M')]
public sealed class TransactionResponse : ResponseBase
{
    /// <summary>
    /// Authorised only for the exact flag "1"; TransactionResult turns this into its status.
    /// </summary>
    public bool IsValid => SuccessFlag == "1";

    /// <summary>
    /// Body fields start at offset 7, right after the 7-character header.
    /// </summary>
    [SerializeField(5, 1)] public string SuccessFlag { get; private set; }
    [SerializeField(6, 2)] public string ResponseCode { get; private set; }
    [SerializeField(7, 20)] public string ResponseText { get; private set; }
    [SerializeField(8, 2)] public string Merchant { get; private set; }
    [SerializeField(9, 1)] public string TxnType { get; private set; }
    [SerializeField(10, 7)] public string AccountType { get; private set; }
    [SerializeField(11, 9)] public string AmountCash { get; private set; }
    /// <summary>
    /// Offsets 49 to 57; TransactionResult parses it as an integer count of hundredths, so
    /// "000001250" becomes 12.50.
    /// </summary>
    [SerializeField(12, 9)] public string AmountPurchase { get; private set; }
    [SerializeField(13, 9)] public string AmountTip { get; private set; }
    [SerializeField(14, 6)] public string AuthCode { get; private set; }
    /// <summary>
    /// Offsets 73 to 88; TransactionResult returns it as the payment number.
    /// </summary>
    [SerializeField(15, 16)] public string TxnReference { get; private set; }
    [SerializeField(16, 6)] public string Stan { get; private set; }
    [SerializeField(17, 15)] public string MerchantID { get; private set; }
    [SerializeField(18, 8)] public string TerminalID { get; private set; }
    [SerializeField(19, 4)] public string ExpiryDate { get; private set; }
    [SerializeField(20, 4)] public string SettlementDate { get; private set; }
    [SerializeField(21, 6)] public string Date { get; private set; }
    [SerializeField(22, 6)] public string Time { get; private set; }
    /// <summary>
    /// CardType (138 to 157) and Pan (158 to 177) are fixed-width, so TransactionResult trims them
    /// before use.
    /// </summary>
    [SerializeField(23, 20)] public string CardType { get; private set; }
    [SerializeField(24, 20)] public string Pan { get; private set; }
    [SerializeField(25, 40)] public string Track2 { get; private set; }
    [SerializeField(26, 12)] public string RRN { get; private set; }
    [SerializeField(27, 2)] public string CardName { get; private set; }
    [SerializeField(28, 8)] public string TxnFlags { get; private set; }
    [SerializeField(29, 1)] public string BalanceReceivedFromHost { get; private set; }
    [SerializeField(30, 9)] public string AvailableBalance { get; private set; }
    [SerializeField(31, 9)] public string ClearedFundsBalance { get; private set; }

    /// <summary>
    /// Offsets 259 to 261; input shorter than 262 characters stops decoding at or before this
    /// field, leaving it and the next field null.
    /// </summary>
    [SerializeField(32, 3)] public string PurchaseAnalysisDataSize { get; private set; }

    /// <summary>
    /// Starts at offset 262 and takes as many characters as the size field gives; for example "008"
    /// takes 8.
    /// </summary>
    [SerializeField(33, PREVIOUS_CONTAIN)]
    public string PurchaseAnalysisData { get; private set; }

    public TransactionResponse(
        string startFlag,
        string length,
        string commandCode,
        string subCode,
        string successFlag,
        string responseCode,
        string responseText,
        string merchant,
        string txnType,
        string accountType,
        string amountCash,
        string amountPurchase,
        string amountTip,
        string authCode,
        string txnReference,
        string stan,
        string merchantId,
        string terminalId,
        string expiryDate,
        string settlementDate,
        string date,
        string time,
        string cardType,
        string pan,
        string track2,
        string rrn,
        string cardName,
        string txnFlags,
        string balanceReceivedFromHost,
        string availableBalance,
        string clearedFundsBalance,
        string purchaseAnalysisDataSize,
        string purchaseAnalysisData) : base(startFlag, length, commandCode, subCode)
    {
        SuccessFlag = successFlag;
        ResponseCode = responseCode;
        ResponseText = responseText;
        Merchant = merchant;
        TxnType = txnType;
        AccountType = accountType;
        AmountCash = amountCash;
        AmountPurchase = amountPurchase;
        AmountTip = amountTip;
        AuthCode = authCode;
        TxnReference = txnReference;
        Stan = stan;
        MerchantID = merchantId;
        TerminalID = terminalId;
        ExpiryDate = expiryDate;
        SettlementDate = settlementDate;
        Date = date;
        Time = time;
        CardType = cardType;
        Pan = pan;
        Track2 = track2;
        RRN = rrn;
        CardName = cardName;
        TxnFlags = txnFlags;
        BalanceReceivedFromHost = balanceReceivedFromHost;
        AvailableBalance = availableBalance;
        ClearedFundsBalance = clearedFundsBalance;
        PurchaseAnalysisDataSize = purchaseAnalysisDataSize;
        PurchaseAnalysisData = purchaseAnalysisData;
    }

    /// <summary>
    /// Required by FromDictionary, which creates the object empty and then sets each decoded
    /// property by reflection.
    /// </summary>
    public TransactionResponse()
    {
    }
}

/// <summary>
/// Picked by PCEftposDeserializer when the command character at offset 5 is 'M'.
/// </summary>
[Dependency]
public sealed class TransactionResponseDeserializer : BaseMessageDeserializer<TransactionResponse>,
 IMessageDeserializer
{
    public ResponseBase Deserialize(string input) => Deserialize<TransactionResponse>(input);
    bool IMessageDeserializer.CanDeserialize(char commandName, string input) => CanDeserialize(commandName, input);
}
