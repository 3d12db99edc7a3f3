/*
 * Holds the fields the terminal returns after a sale: card details, merchant and terminal
 * identifiers, times, the amount, the result code and a receipt number. Each field is tagged with
 * the parameter number the WorldPay deserializer uses to place it. There are two constructors: a
 * private parameterless one and a public one taking every field in declaration order. ToString
 * puts a header above the PropertiesToString output for logging.
 */
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Messages.Responses;

[WorldPaySerializable]
public sealed class TransactionResponse
{
    /// <summary>
    /// Kept as the raw string sent by the terminal, with no date parsing here. Inside this class
    /// the name DateTime refers to this property rather than the System type.
    /// </summary>
    [ParameterNumber(Parameter.DateTime)]
    public string DateTime { get; private set; }

    [ParameterNumber(Parameter.CardIdentifier)]
    public string CardIdentifier { get; private set; }

    [ParameterNumber(Parameter.ApplicationLabel)]
    public string ApplicationLabel { get; private set; }

    [ParameterNumber(Parameter.PAN)]
    public string PAN { get; private set; }

    [ParameterNumber(Parameter.AuthorizationCode)]
    public string AuthorizationCode { get; private set; }

    [ParameterNumber(Parameter.CardholderName)]
    public string CardholderName { get; private set; }

    /// <summary>
    /// CardVerificationMethod, PosEntryMode, TransactionResult, TransactionType and CardIssuerCode
    /// are typed as enums. Most other fields stay plain strings.
    /// </summary>
    [ParameterNumber(Parameter.CardVerificationMethod)]
    public CardVerificationMethod CardVerificationMethod { get; private set; }

    [ParameterNumber(Parameter.PosEntryMode)]
    public PosEntryMode PosEntryMode { get; private set; }

    [ParameterNumber(Parameter.MerchantAddress)]
    public string MerchantAddress { get; private set; }

    [ParameterNumber(Parameter.MerchantIdentifier)]
    public string MerchantIdentifier { get; private set; }

    [ParameterNumber(Parameter.MerchantName)]
    public string MerchantName { get; private set; }

    [ParameterNumber(Parameter.TID)]
    public string TID { get; private set; }

    [ParameterNumber(Parameter.TerminalTime)]
    public string TerminalTime { get; private set; }

    /// <summary>
    /// ToTransactionStatusOut can map this code to a coarse status. For example, ApprovedOffline
    /// maps to Authorised and TransactionAborted to Cancelled.
    /// </summary>
    [ParameterNumber(Parameter.TransactionResult)]
    public TransactionResult TransactionResult { get; private set; }

    [ParameterNumber(Parameter.EftSequenceNumber)]
    public string EftSequenceNumber { get; private set; }

    [ParameterNumber(Parameter.TransactionTime)]
    public string TransactionTime { get; private set; }

    [ParameterNumber(Parameter.TransactionType)]
    public TransactionType TransactionType { get; private set; }

    [ParameterNumber(Parameter.CustomerDeclaration)]
    public string CustomerDeclaration { get; private set; }

    [ParameterNumber(Parameter.RetentionReminder)]
    public string RetentionReminder { get; private set; }

    [ParameterNumber(Parameter.ReceiptNumber)]
    public string ReceiptNumber { get; private set; }

    [ParameterNumber(Parameter.CardExpiryDate)]
    public string CardExpiryDate { get; private set; }

    /// <summary>
    /// Typed as int, while TransactionRequest.Amount is decimal. Any conversion between the two
    /// happens outside this class.
    /// </summary>
    [ParameterNumber(Parameter.TotalAmount)]
    public int TotalAmount { get; private set; }

    /// <summary>
    /// An int, while the issuer is the CardIssuerCode enum further down; the two are separate
    /// fields.
    /// </summary>
    [ParameterNumber(Parameter.CardType)]
    public int CardType { get; private set; }

    [ParameterNumber(Parameter.IssueNumber)]
    public string IssueNumber { get; private set; }

    /// <summary>
    /// A raw string kept alongside the TransactionResult enum; nothing here checks that the two
    /// agree.
    /// </summary>
    [ParameterNumber(Parameter.TransactionStatus)]
    public string TransactionStatus { get; private set; }

    [ParameterNumber(Parameter.TerminalVerificationResults)]
    public string TerminalVerificationResults { get; private set; }

    [ParameterNumber(Parameter.SHA1)]
    public string SHA1 { get; private set; }

    [ParameterNumber(Parameter.CardIssuerCode)]
    public CardIssuerCode CardIssuerCode { get; private set; }

    /// <summary>
    /// The spelling matches the Parameter member in the attribute. The parameter number comes from
    /// that attribute, so renaming the property alone leaves the tag unchanged.
    /// </summary>
    [ParameterNumber(Parameter.TranasactionReference)]
    public string TranasactionReference { get; private set; }

    /// <summary>
    /// Carried as a plain int; this class does not check its value.
    /// </summary>
    [ParameterNumber(Parameter.EndOfMessage)]
    public int EndOfMessage { get; private set; }

    /// <summary>
    /// Leaves every property at its default: null strings, zero numbers and the zero value of each
    /// enum. An instance built this way holds nothing until its properties are assigned.
    /// </summary>
    private TransactionResponse() { }

    /// <summary>
    /// Takes all thirty fields positionally, in the same order as the property declarations. Most
    /// are strings, so swapping two adjacent string arguments still compiles and silently puts
    /// values in the wrong properties.
    /// </summary>
    public TransactionResponse(
        string dateTime,
        string cardIdentifier,
        string applicationLabel,
        string pan,
        string authorizationCode,
        string cardholderName,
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
        string issueNumber,
        string transactionStatus,
        string terminalVerificationResults,
        string sha1,
        CardIssuerCode cardIssuerCode,
        string tranasactionReference,
        int endOfMessage)
    {
        DateTime = dateTime;

        CardIdentifier = cardIdentifier;

        ApplicationLabel = applicationLabel;

        PAN = pan;

        AuthorizationCode = authorizationCode;

        CardholderName = cardholderName;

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

        IssueNumber = issueNumber;

        TransactionStatus = transactionStatus;

        TerminalVerificationResults = terminalVerificationResults;

        SHA1 = sha1;

        CardIssuerCode = cardIssuerCode;

        TranasactionReference = tranasactionReference;

        EndOfMessage = endOfMessage;
    }

    /// <summary>
    /// The header reads "value" in the singular, unlike the other messages' "values", so anything
    /// searching logs for one form misses this one.
    /// </summary>
    public override string ToString()
    {
        return $"TransactionResponse value: \r\n{this.PropertiesToString()}";
    }
}
