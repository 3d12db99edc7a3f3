/*
 * Computes an 8-bit CRC with no final XOR, starting from zero and using a 256-entry table that the
 * static constructor builds once from poly.
 */
namespace DeviceIntegrator.Devices.CardReader.PocketKey;

public static class Crc8
{
    private const byte poly = 0x07;
    private static readonly byte[] table;

    public static byte ComputeChecksum(params byte[] bytes)
    {
        byte crc = 0x00;
        if (bytes != null && bytes.Length > 0)
        {
            foreach (byte b in bytes)
            {
                // Each byte picks a table entry by the running crc XOR the byte, so null or empty
                // input returns 0 and {0x01} returns table[1], which is 0x07.
                crc = table[(crc ^ b)];
            }
        }

        return crc;
    }

    static Crc8()
    {
        table = new byte[256];

        for (int i = 0; i < 0x100; ++i)
        {
            int temp = i;

            for (int j = 0; j < 8; ++j)
            {
                if ((temp & 0x80) != 0)
                {
                    temp = (temp << 1) ^ poly;
                }
                else
                {
                    temp <<= 1;
                }
            }

            table[i] = (byte)temp;
        }
    }
}
