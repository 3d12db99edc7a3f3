/*
 * Describes the status enquiry reply with command code 'K'. It holds success and response fields,
 * Merchant, AIIC, NII and identifier fields, a timeout, a logged-on flag, pinpad serial and
 * version, a 32-character network name and a size-prefixed data field. Unlike the other responses,
 * its properties have public setters, so callers can change them after decoding.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Responses;

[PCEftposMessage('K')]
public sealed class NormalStatusEnquiryResponse : ResponseBase
{
    /// <summary>
    /// Offset 7, immediately after the 7-character header; any value other than "1" makes IsValid
    /// false.
    /// </summary>
    [SerializeField(5, 1)] public string SuccessFlag { get; set; }

    [SerializeField(6, 2)] public string ResponseCode { get; set; }

    [SerializeField(7, 20)] public string ResponseText { get; set; }

    [SerializeField(8, 2)] public string Merchant { get; set; }

    [SerializeField(9, 11)] public string AIIC { get; set; }

    [SerializeField(10, 3)] public string NII { get; set; }

    [SerializeField(11, 15)] public string MerchantId { get; set; }

    [SerializeField(12, 8)] public string TerminalId { get; set; }

    [SerializeField(13, 3)] public string Timeout { get; set; }

    /// <summary>
    /// A single character at offset 72, following the 3-character Timeout at offsets 69 to 71.
    /// </summary>
    [SerializeField(14, 1)] public string LoggedOnFlag { get; set; }

    [SerializeField(15, 16)] public string PinpadSerialNumber { get; set; }

    [SerializeField(16, 16)] public string PinpadVersionNumber { get; set; }

    /// <summary>
    /// Offsets 105 to 136, the widest fixed field in this message.
    /// </summary>
    [SerializeField(17, 32)] public string EftPosNetwork { get; set; }

    /// <summary>
    /// Offsets 137 to 139 end the fixed part, so a message shorter than 140 characters leaves both
    /// this and DataField null.
    /// </summary>
    [SerializeField(18, 3)] public string DataFieldLength { get; set; }

    /// <summary>
    /// Starts at offset 140: size "020" takes 20 characters, and if fewer remain, decoding stops
    /// and this stays null.
    /// </summary>
    [SerializeField(19, PREVIOUS_CONTAIN)]
    public string DataField { get; set; }

    public bool IsValid => SuccessFlag == "1";

    public NormalStatusEnquiryResponse()
    {
    }

    public NormalStatusEnquiryResponse(string startFlag,
        string length,
        string commandCode,
        string subCode,
        string successFlag,
        string responseCode,
        string responseText,
        string merchant,
        string aiic,
        string nii,
        string merchantId,
        string terminalId,
        string timeout,
        string loggedOnFlag,
        string pinpadSerialNumber,
        string pinpadVersionNumber,
        string eftPosNetwork,
        string dataFieldLength,
        string dataField) : base(startFlag, length, commandCode, subCode)
    {
        SuccessFlag = successFlag;
        ResponseCode = responseCode;
        ResponseText = responseText;
        Merchant = merchant;
        AIIC = aiic;
        NII = nii;
        MerchantId = merchantId;
        TerminalId = terminalId;
        Timeout = timeout;
        LoggedOnFlag = loggedOnFlag;
        PinpadSerialNumber = pinpadSerialNumber;
        PinpadVersionNumber = pinpadVersionNumber;
        EftPosNetwork = eftPosNetwork;
        DataFieldLength = dataFieldLength;
        DataField = dataField;
    }
}

[Dependency]
public sealed class NormalStatusEnquiryResponseDeserializer :
    BaseMessageDeserializer<NormalStatusEnquiryResponse>, IMessageDeserializer
{
    public ResponseBase Deserialize(string input) => Deserialize<NormalStatusEnquiryResponse>(input);
    bool IMessageDeserializer.CanDeserialize(char commandName, string input) => CanDeserialize(commandName, input);
}
