/*
 * Holds the two-byte protocol version field of a frame. The constructor accepts only an array of
 * exactly MAX_PROTOCOL_VERSION_LENGHT bytes, checked through ContractValidation, and stores it as
 * Value.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol;

public sealed class ProtocolVersion : ValueObject<byte[]>
{
    public const int MAX_PROTOCOL_VERSION_LENGHT = 2;

    public ProtocolVersion(byte[] protocolVersion)
    {
        ContractValidation.Equality.IsEqual(protocolVersion.Length, MAX_PROTOCOL_VERSION_LENGHT, 
            $"Protocol version is too long (Is: {protocolVersion.Length} , Should be: {MAX_PROTOCOL_VERSION_LENGHT})");
        Value = protocolVersion;
    }
}
