/*
 * Byte helpers for MCX terminal messages: an XOR checksum, enum-to-byte conversions, a
 * fixed-length copy and enum parsing. Each method stands alone, except that the IEnumerable
 * checksum copies to an array and reuses the array version.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX
{
    public static class MCXExtensions
    {
        public static byte CalculateCheckSum(this byte[] bytes)
        {
            byte checkSum = 0;
            // Starting at index 1 leaves the first byte out of the XOR. For example, {0x02, 0x31,
            // 0x32} gives 0x31 ^ 0x32 = 0x03, and an array of length 0 or 1 gives 0.
            for (var i = 1; i < bytes.Length; i++)
            {
                checkSum ^= bytes[i];
            }

            return checkSum;
        }

        public static byte CalculateCheckSum(this IEnumerable<byte> bytes)
        {
            return bytes.ToArray().CalculateCheckSum();
        }

        public static byte AsByte(this Enum @enum)
        {
            // Convert.ToByte throws OverflowException when the enum's value is outside 0..255.
            return Convert.ToByte(@enum, CultureInfo.InvariantCulture);
        }

        public static byte[] NumericValueAsByteArray(this Enum @enum)
        {
            // Writes the decimal digits of the enum's value as ASCII bytes, so 12 becomes {0x31,
            // 0x32}.
            return Convert.ToInt32(@enum, CultureInfo.InvariantCulture).ToString().Select(x => (byte)x).ToArray();
        }
        
        public static byte[] ToHexByteArray(this Enum @enum)
        {
            var val = Convert.ToInt32(@enum, CultureInfo.InvariantCulture).ToString();
            return Encoding.ASCII.GetBytes(val);
        }

        public static byte[] Pack(this byte[] bytes, int length)
        {
            var array = new byte[length];
            // Array.Copy throws when length exceeds bytes.Length, so this only truncates to the
            // first length bytes.
            Array.Copy(bytes, array, length);

            return array;
        }

        public static T Parse<T>(this Enum @enum, string value)
        {
            return (T) Enum.Parse(typeof(T), value);
        }
    }
}
