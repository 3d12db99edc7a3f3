/*
 * Extension helpers for byte sequences: ASCII conversion in both directions, decoding an unsigned
 * 16-bit big-endian number, and an XOR checksum over all bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DeviceIntegrator.Devices.Extensions
{
    public static class ByteListExtensions
    {
        public static void AddString(this List<byte> list, string str)
        {
            // Encoding.ASCII replaces characters outside ASCII with '?'.
            list.AddRange(Encoding.ASCII.GetBytes(str));
        }

        public static string AsString(this IEnumerable<byte> list)
        {
            return Encoding.ASCII.GetString(list.ToArray());
        }

        public static int ToInt(this IEnumerable<byte> list)
        {
            var array = list.ToArray();
            if (BitConverter.IsLittleEndian)
            {
                // After the reversal only the first two bytes are read, so a longer input decodes
                // its last two bytes. For example, [0x01, 0x02] gives 0x0102, which is 258. Fewer
                // than two bytes throws.
                Array.Reverse(array);
            }
            return BitConverter.ToUInt16(array, 0);
        }

        public static byte Xor(this IEnumerable<byte> list)
        {
            // An empty sequence gives 0. For example, bytes 0x01 and 0x03 give 0x02.
            byte control = 0;
            foreach (var value in list)
            {
                control ^= value;
            }
            return control;
        }
    }
}
