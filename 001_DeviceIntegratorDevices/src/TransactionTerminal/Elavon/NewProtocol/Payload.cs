/*
 * Holds frame payload bytes together with an expected length. Construction checks that the array
 * length equals that length, so Lenght matches Value.Length for any accepted payload.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol;

public sealed class Payload : ValueObject<byte[]>
{
    public int Lenght { get; }

    public Payload(byte[] payload, int lenght)
    {
        ContractValidation.Equality.IsEqual(payload.Length, lenght,
            $"Payload is too long (Is: {payload.Length} , Should be: {lenght})");
        Value = payload;
        Lenght = lenght;
    }
}
