// Stand-in for the Benefit card reader: the frame it sends for a scanned card, as the station's
// BenefitReader reads it. STX, "BEN", the datagram length as four decimal digits, then the datagram:
// each field (card number, name, date, service, TID, terminal serial number) followed by ';', and a
// check byte computed over the bytes before it (weights 1, 3, 5, 7, 9 repeated, modulo 97, 98 minus
// the sum). Text is ISO-8859-2.
using System.Text;

namespace SerialDevice;

public static class BenefitFrame
{
    private static readonly int[] Weights = [1, 3, 5, 7, 9];

    /// <summary>The frame for the six fields, given as "card;name;date;service;tid;serial".</summary>
    public static byte[] Build(string fields)
    {
        var parts = fields.Split(';');
        if (parts.Length != 6)
            throw new ArgumentException("A Benefit card has six fields: card;name;date;service;tid;serial.");
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        var text = Encoding.GetEncoding(28592).GetBytes(string.Join(";", parts) + ";");
        byte[] datagram = [.. text, CheckByte(text)];
        if (datagram.Length > 9999)
            throw new ArgumentException("The datagram is longer than 9999 bytes.");
        return [0x02, .. "BEN"u8, .. Encoding.ASCII.GetBytes(datagram.Length.ToString("D4")), .. datagram];
    }

    private static byte CheckByte(byte[] bytes)
    {
        var sum = 0;
        for (var j = 0; j < bytes.Length; j++)
            sum = (sum + Weights[j % Weights.Length] * bytes[j]) % 97;
        return (byte)(98 - sum % 97);
    }
}
