namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;

/// <summary>
/// Parameter numbers of the "number=value" lines exchanged with the terminal, as the refund reply
/// (RefundResponse) and the status reply (CheckStatusResponse) number them. Numbers of the fields
/// those replies do not carry are placed in the ranges between their neighbours.
/// </summary>
public static class Parameter
{
    public const int PosEntryMode = 1;
    public const int TransactionType = 2;
    public const int TransactionResult = 3;
    public const int AuthorizationCode = 4;
    public const int PAN = 5;
    public const int ApplicationLabel = 6;
    public const int DateTime = 7;
    public const int TerminalTime = 8;
    public const int TransactionTime = 9;
    public const int CardholderName = 10;
    public const int CardIdentifier = 11;
    public const int MerchantIdentifier = 12;
    public const int TID = 13;
    public const int CardVerificationMethod = 14;
    public const int EftSequenceNumber = 21;
    public const int MerchantAddress = 22;
    public const int MerchantName = 23;
    public const int RetentionReminder = 33;
    public const int CustomerDeclaration = 34;
    public const int ReceiptNumber = 36;
    public const int CardExpiryDate = 37;
    public const int TotalAmount = 38;
    /// <summary>
    /// The amount a request asks for; the reply returns it as TotalAmount.
    /// </summary>
    public const int Amount = TotalAmount;
    public const int CardType = 41;
    public const int IssueNumber = 42;
    public const int TransactionStatus = 43;
    public const int TerminalVerificationResults = 44;
    public const int TotalSaleAmount = 45;
    public const int TotalSaleCount = 46;
    public const int TotalRefundAmount = 47;
    public const int TotalRefundCount = 48;
    public const int BatchNumber = 49;
    public const int BatchReport = 50;
    public const int SHA1 = 59;
    public const int CardIssuerCode = 60;
    public const int TransactionReference = 98;
    /// <summary>
    /// The replies' spelling of TransactionReference.
    /// </summary>
    public const int TranasactionReference = TransactionReference;
    public const int EndOfMessage = 99;
}
