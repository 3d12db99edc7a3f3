/*
 * Holds the two-byte message type field of a frame. The constructor requires an array of exactly
 * MAX_MESSAGE_TYPE_LENGHT bytes, checked by ContractValidation, before keeping it as Value.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol;

public sealed class MessageType : ValueObject<byte[]>
{
    public const int MAX_MESSAGE_TYPE_LENGHT = 2;

    public MessageType(byte[] messageType)
    {
        ContractValidation.Equality.IsEqual(messageType.Length,MAX_MESSAGE_TYPE_LENGHT,
            $"Message type is too long (Is: {messageType.Length} , Should be: {MAX_MESSAGE_TYPE_LENGHT})");
        Value = messageType;
    }
}
