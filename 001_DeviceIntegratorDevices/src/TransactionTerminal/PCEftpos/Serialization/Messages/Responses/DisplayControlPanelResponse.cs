/*
 * Describes the response with command code '5' and its deserializer, which the shared base
 * decodes. The body is one success flag, one response code and one text character after the
 * 7-character header.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Responses;

[PCEftposMessage('5')]
public sealed class DisplayControlPanelResponse : ResponseBase
{
    [SerializeField(5, 1)] public string SuccessFlag { get; private set; }

    [SerializeField(6, 1)] public string ResponseCode { get; private set; }

    [SerializeField(7, 1)] public string ResponseText { get; private set; }

    /// <summary>
    /// True only for the exact text "1"; a null flag from a truncated message counts as failure.
    /// </summary>
    public bool IsValid => SuccessFlag == "1";

    public DisplayControlPanelResponse(string startFlag,
        string length,
        string commandCode,
        string subCode,
        string successFlag,
        string responseCode,
        string responseText) : base(startFlag,
        length,
        commandCode,
        subCode
    )
    {
        SuccessFlag = successFlag;
        ResponseCode = responseCode;
        ResponseText = responseText;
    }

    /// <summary>
    /// Needed by FromDictionary's new() constraint when the deserializer builds instances.
    /// </summary>
    public DisplayControlPanelResponse()
    {
    }
}

[Dependency]
public sealed class DisplayControlPanelResponseDeserializer : BaseMessageDeserializer<DisplayControlPanelResponse>,
    IMessageDeserializer
{
    /// <summary>
    /// The code check ignores input and compares only the command character against '5'.
    /// </summary>
    bool IMessageDeserializer.CanDeserialize(char commandName, string input) =>
        CanDeserialize(commandName, input);

    public ResponseBase Deserialize(string input) =>
        Deserialize<DisplayControlPanelResponse>(input);
}
