using System;
using System.Numerics;
using DeviceIntegrator.Devices.CardReader.PocketKey;

namespace DeviceIntegrator.Devices.CardReader.PocketKey;

/// <summary>
/// Payload[0] holds the card number length and the next bytes hold the number, read as one
/// little-endian signed integer of that length (four bytes give the Int32 value).
/// </summary>
public class EnrollFingerprintMessage:PocketKeyMessage
{
    public bool IsSuccess => Payload?.Length > 0;

    public string CardNumber => ReadCardNumber();

    private string ReadCardNumber()
    {
        byte[] Buffor = new byte[Payload[0]];
        Array.Copy(Payload, 1, Buffor, 0, Payload[0]);
        return new BigInteger(Buffor).ToString();
    }
}
