/*
 * Wraps the frame header bytes, which must be exactly MAX_HEADER_LENGHT (four) bytes long. The
 * constructor checks this length through ContractValidation before storing the array.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol;

public sealed class Header : ValueObject<byte[]>
{
    public const int MAX_HEADER_LENGHT = 4;

    public Header(byte[] header)
    {
        ContractValidation.Equality.IsEqual(header.Length, MAX_HEADER_LENGHT,
            $"Header is too long (Is: {header.Length} , Should be: {MAX_HEADER_LENGHT})");
        Value = header;
    }
}
