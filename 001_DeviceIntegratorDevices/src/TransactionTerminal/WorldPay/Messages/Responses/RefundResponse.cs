/*
 * Carries the fields of a refund reply, each tied to its wire key by ParameterNumber; the
 * declaration order does not follow those keys. WorldPayDeserializer creates it through the
 * private constructor and assigns the private setters by reflection. Any property whose key is
 * absent from the reply stays at its default. WorldpayRefundResult then reads the amount, result,
 * card label, PAN and reference from it.
 */
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses;

[WorldPaySerializable]
public sealed class RefundResponse
{
    /// <summary>
    /// Kept as the raw reply text rather than a System.DateTime, so no date parsing happens during
    /// deserialization.
    /// </summary>
    [ParameterNumber(7)]
    public string DateTime { get; private set; }

    [ParameterNumber(6)]
    public string ApplicationLabel { get; private set; }

    /// <summary>
    /// Together with ApplicationLabel, this decides whether WorldpayRefundResult offers card info:
    /// both must be non-blank.
    /// </summary>
    [ParameterNumber(5)]
    public string PAN { get; private set; }

    [ParameterNumber(4)]
    public string AuthorizationCode { get; private set; }

    /// <summary>
    /// Enum properties such as this one are parsed by Enum.Parse from either the member name or its
    /// numeric text.
    /// </summary>
    [ParameterNumber(14)]
    public CardVerificationMethod CardVerificationMethod { get; private set; }

    [ParameterNumber(1)]
    public PosEntryMode PosEntryMode { get; private set; }

    /// <summary>
    /// String values arrive as the deserializer's pattern matched them, so they hold only letters,
    /// digits, spaces, '&lt;', '&gt;', '/' and at most one ',' or '.' group; a second comma ends
    /// the value.
    /// </summary>
    [ParameterNumber(22)]
    public string MerchantAddress { get; private set; }

    [ParameterNumber(12)]
    public string MerchantIdentifier { get; private set; }

    [ParameterNumber(23)]
    public string MerchantName { get; private set; }

    [ParameterNumber(13)]
    public string TID { get; private set; }

    [ParameterNumber(8)]
    public string TerminalTime { get; private set; }

    /// <summary>
    /// WorldpayRefundResult maps this with ToTransactionStatusOut, and only the Authorised status
    /// counts as success there.
    /// </summary>
    [ParameterNumber(3)]
    public TransactionResult TransactionResult { get; private set; }

    [ParameterNumber(21)]
    public string EftSequenceNumber { get; private set; }

    [ParameterNumber(9)]
    public string TransactionTime { get; private set; }

    [ParameterNumber(2)]
    public TransactionType TransactionType { get; private set; }

    [ParameterNumber(34)]
    public string CustomerDeclaration { get; private set; }

    [ParameterNumber(33)]
    public string RetentionReminder { get; private set; }

    [ParameterNumber(36)]
    public string ReceiptNumber { get; private set; }

    [ParameterNumber(37)]
    public string CardExpiryDate { get; private set; }

    /// <summary>
    /// Whole hundredths: WorldpayRefundResult multiplies by 0.01, so 1250 becomes a collected
    /// amount of 12.50.
    /// </summary>
    [ParameterNumber(38)]
    public int TotalAmount { get; private set; }

    /// <summary>
    /// An int rather than an enum, so any numeric text is accepted without checking it against
    /// named values.
    /// </summary>
    [ParameterNumber(41)]
    public int CardType { get; private set; }

    [ParameterNumber(59)]
    public string SHA1 { get; private set; }

    [ParameterNumber(60)]
    public CardIssuerCode CardIssuerCode { get; private set; }

    [ParameterNumber(80)]
    public string RetrievalReferenceNumber { get; private set; }

    /// <summary>
    /// WorldpayRefundResult.GetPaymentNumber returns this as the payment number.
    /// </summary>
    [ParameterNumber(98)]
    public string TranasactionReference { get; private set; }

    /// <summary>
    /// Trailing parameter 99; CheckStatusResponse sets it to 0 when built directly.
    /// </summary>
    [ParameterNumber(99)]
    public int EndOfMessage { get; private set; }

    /// <summary>
    /// WorldPayDeserializer needs this: it looks up a parameterless constructor, non-public ones
    /// included, and checks that one exists before invoking it.
    /// </summary>
    private RefundResponse()
    {
            
    }

    /// <summary>
    /// Assigns every property from its matching argument, with no validation or defaulting.
    /// </summary>
    public RefundResponse(string dateTime,
                               string applicationLabel, 
                               string pan, 
                               string authorizationCode, 
                               CardVerificationMethod cardVerificationMethod, 
                               PosEntryMode posEntryMode, 
                               string merchantAddress, 
                               string merchantIdentifier, 
                               string merchantName, 
                               string tid, 
                               string terminalTime, 
                               TransactionResult transactionResult, 
                               string eftSequenceNumber, 
                               string transactionTime, 
                               TransactionType transactionType, 
                               string customerDeclaration,
                               string retentionReminder, 
                               string receiptNumber, 
                               string cardExpiryDate, 
                               int totalAmount, 
                               int cardType, 
                               string sha1, 
                               CardIssuerCode cardIssuerCode, 
                               string retrievalReferenceNumber,
                               string tranasactionReference, 
                               int endOfMessage)
    {
        DateTime = dateTime;
        ApplicationLabel = applicationLabel;
        PAN = pan;
        AuthorizationCode = authorizationCode;
        CardVerificationMethod = cardVerificationMethod;
        PosEntryMode = posEntryMode;
        MerchantAddress = merchantAddress;
        MerchantIdentifier = merchantIdentifier;
        MerchantName = merchantName;
        TID = tid;
        TerminalTime = terminalTime;
        TransactionResult = transactionResult;
        EftSequenceNumber = eftSequenceNumber;
        TransactionTime = transactionTime;
        TransactionType = transactionType;
        CustomerDeclaration = customerDeclaration;
        RetentionReminder = retentionReminder;
        ReceiptNumber = receiptNumber;
        CardExpiryDate = cardExpiryDate;
        TotalAmount = totalAmount;
        CardType = cardType;
        SHA1 = sha1;
        CardIssuerCode = cardIssuerCode;
        RetrievalReferenceNumber = retrievalReferenceNumber;
        TranasactionReference = tranasactionReference;
        EndOfMessage = endOfMessage;
    }

    public override string ToString()
    {
        return $"RefundResponse value: \r\n{this.PropertiesToString()}";
    }
}
