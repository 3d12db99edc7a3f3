/*
 * Describes the logon reply with command code 'G'. It carries the success flag and response code,
 * response text, terminal and merchant identifiers, bank date, time and STAN, the pinpad version
 * and a size-prefixed purchase analysis block. The shared base deserializer cuts it at fixed
 * offsets after the 7-character header.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Responses;

[PCEftposMessage('G')]
public sealed class LogonResponse : ResponseBase
{
    /// <summary>
    /// Offset 7; IsValid reads it, so a missing value or any value other than "1" marks the logon
    /// as failed.
    /// </summary>
    [SerializeField(5, 1)] public string SuccessFlag { get; private set; }

    [SerializeField(6, 2)] public string ResponseCode { get; private set; }

    [SerializeField(7, 20)] public string ResponseText { get; private set; }

    [SerializeField(8, 8)] public string TerminalID { get; private set; }

    [SerializeField(9, 15)] public string MerchantID { get; private set; }

    [SerializeField(10, 6)] public string BankDate { get; private set; }

    [SerializeField(11, 6)] public string BankTime { get; private set; }

    [SerializeField(12, 6)] public string STAN { get; private set; }

    [SerializeField(13, 16)] public string PinpadVersion { get; private set; }

    /// <summary>
    /// Offsets 87 to 89, after the 16-character pinpad version at 71; for example "000" makes the
    /// following data an empty string.
    /// </summary>
    [SerializeField(14, 3)] public string PurchaseAnalysisDataSize { get; private set; }

    /// <summary>
    /// Begins at offset 90 and is as long as the number held in the size field before it.
    /// </summary>
    [SerializeField(15, PREVIOUS_CONTAIN)]
    public string PurchaseAnalysisData { get; private set; }

    public bool IsValid => SuccessFlag == "1";

    public LogonResponse(string startFlag,
        string length,
        string commandCode,
        string subCode,
        string successFlag,
        string responseCode,
        string responseText,
        string terminalId,
        string merchantId,
        string bankDate,
        string bankTime,
        string stan,
        string pinpadVersion,
        string purchaseAnalysisDataSize,
        string purchaseAnalysisData) : base(startFlag, length, commandCode, subCode)
    {
        SuccessFlag = successFlag;
        ResponseCode = responseCode;
        ResponseText = responseText;
        TerminalID = terminalId;
        MerchantID = merchantId;
        BankDate = bankDate;
        BankTime = bankTime;
        STAN = stan;
        PinpadVersion = pinpadVersion;
        PurchaseAnalysisDataSize = purchaseAnalysisDataSize;
        PurchaseAnalysisData = purchaseAnalysisData;
    }

    public LogonResponse()
    {
    }
}

/// <summary>
/// Matches command 'G' only; CanDeserialize is reached through the interface.
/// </summary>
[Dependency]
public sealed class LogonResponseDeserializer : BaseMessageDeserializer<LogonResponse>, IMessageDeserializer
{
    public ResponseBase Deserialize(string input) => Deserialize<LogonResponse>(input);
    bool IMessageDeserializer.CanDeserialize(char commandName, string input) => CanDeserialize(commandName, input);
}
