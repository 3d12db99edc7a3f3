using System;
using System.Numerics;

namespace DeviceIntegrator.Devices.CardReader.PocketKey;

/// <summary>
/// Payload[0] holds the card number length and the next bytes hold the number itself.
/// </summary>
public class ClearFingerprintMessage : PocketKeyMessage
{
    public bool IsSuccess => Payload?.Length > 0;

    public string CardNumber => ReadCardNumber();

    private string ReadCardNumber()
    {
        byte[] Buffor = new byte[Payload[0]];
        Array.Copy(Payload, 1, Buffor, 0, Payload[0]);
        // Read as one little-endian signed integer of the number's length, as in the enroll reply.
        return new BigInteger(Buffor).ToString();
    }
}
