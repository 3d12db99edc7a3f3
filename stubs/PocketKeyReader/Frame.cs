// Stand-in for the PocketKey card reader: its frames as the station's PocketKeyMessageParser reads them.
// 0x2A, command, payload length (16-bit, low byte first), 0x00, result code, CRC-8 of the six header
// bytes, CRC-8 of the payload, payload.
namespace PocketKeyReader;

public record Frame(byte Cmd, byte Code, byte[] Payload)
{
    public const byte Start = 0x2A;

    public byte[] ToBytes()
    {
        var header = new byte[] { Start, Cmd, (byte)(Payload.Length & 0xFF), (byte)(Payload.Length >> 8), 0x00, Code };
        return [.. header, Crc8(header), Crc8(Payload), .. Payload];
    }

    /// <summary>
    /// Reads the next frame after a start byte; bytes before it are skipped. Returns null at the end of
    /// the stream; throws InvalidDataException for a frame whose CRCs do not match.
    /// </summary>
    public static Frame Read(Stream stream)
    {
        int b;
        while ((b = stream.ReadByte()) != Start)
            if (b < 0)
                return null;
        var header = new byte[8];
        header[0] = Start;
        if (!ReadExactly(stream, header, 1, 7))
            return null;
        var payload = new byte[header[2] + 256 * header[3]];
        if (!ReadExactly(stream, payload, 0, payload.Length))
            return null;
        if (Crc8(header[..6]) != header[6] || Crc8(payload) != header[7])
            throw new InvalidDataException($"CRC mismatch in frame {Convert.ToHexString(header)}{Convert.ToHexString(payload)}");
        return new Frame(header[1], header[5], payload);
    }

    private static bool ReadExactly(Stream stream, byte[] buffer, int offset, int count)
    {
        while (count > 0)
        {
            var read = stream.Read(buffer, offset, count);
            if (read <= 0)
                return false;
            offset += read;
            count -= read;
        }
        return true;
    }

    /// <summary>CRC-8, polynomial 0x07, start 0, no reflection.</summary>
    public static byte Crc8(byte[] bytes)
    {
        byte crc = 0;
        foreach (var b in bytes)
        {
            crc ^= b;
            for (var i = 0; i < 8; i++)
                crc = (byte)((crc & 0x80) != 0 ? (crc << 1) ^ 0x07 : crc << 1);
        }
        return crc;
    }
}
