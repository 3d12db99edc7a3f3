using System;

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
        // ToInt32 needs at least 4 bytes, so a length below 4 throws; only the first 4 bytes are
        // used.
        return BitConverter.ToInt32(Buffor, 0).ToString();
    }
}
