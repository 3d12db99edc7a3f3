/*
 * Describes the reply with command code '2' and its deserializer built on the shared base; its
 * only body field is a one-character success flag at offset 7.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Responses;

[PCEftposMessage('2')]
public sealed class SetDialogResponse : ResponseBase
{
    [SerializeField(5, 1)] public string SuccessFlag { get; private set; }

    /// <summary>
    /// Compares against the shared SUCCESS_RESPONSE constant "1"; null or any other text is false.
    /// </summary>
    public bool IsValid => SuccessFlag == SUCCESS_RESPONSE;

    public SetDialogResponse(
        string startFlag,
        string length,
        string commandCode,
        string subCode,
        string successFlag) : base(startFlag, length, commandCode, subCode)
    {
        SuccessFlag = successFlag;
    }

    public SetDialogResponse()
    {
    }
}

[Dependency]
public sealed class SetDialogResponseDeserializer : BaseMessageDeserializer<SetDialogResponse>, IMessageDeserializer
{
    public ResponseBase Deserialize(string input) => Deserialize<SetDialogResponse>(input);
    bool IMessageDeserializer.CanDeserialize(char commandName, string input) => CanDeserialize(commandName, input);
}
