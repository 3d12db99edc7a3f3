/*
 * Turns byte arrays into text (characters, comma lists or uppercase hex) and resizes them to a
 * fixed length. ToReadableString filters through NotEmpty first, so zero bytes never reach its
 * output. Normalize grows a short array by calling PadLeft with zero bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DeviceIntegrator.Infrastructure.Extension
{
    /// <summary>
    /// ToString, other extensions for bytearray
    /// </summary>
    public static class ByteArrayExtenstion
    {
        /// <summary>
        /// Zamiana do napisu czytelnego
        /// </summary>
        public static string ToReadableString(this byte[] bytes)
        {
            // Zero bytes are removed first, then each remaining byte becomes the char with the
            // same code, so {72, 0, 105} gives "Hi".
            var chars = bytes.NotEmpty()
                .Select(Convert.ToChar);

            return string.Join(string.Empty, chars);
        }

        public static byte[] Pack(this byte[] bytes, int lenght)
        {
            // A new array starts as all zeros, so a shorter input leaves a zero tail: 2 bytes
            // packed to 4 end in two zeros, while 5 bytes packed to 3 keep only the first three.
            var newArray = new byte[lenght];
            Array.Copy(bytes, newArray, bytes.Length >= lenght ? lenght : bytes.Length);
            return newArray;
        }

        /// <summary>
        /// dolaczenie wypełnienia
        /// </summary>
        public static byte[] PadLeft(this byte[] bytes, byte @byte, int count)
        {
            var copy = new List<byte>(bytes);
            for (var i = 0; i < count; i++)
            {
                copy.Add(@byte);
            }

            return copy.ToArray();
        }

        public static byte[] Normalize(this byte[] bytes, int lenght)
        {
            // An array already at or above lenght is returned as the same instance. A 3-byte array
            // with lenght 5 gets 2 zero bytes added.
            if (bytes.Length < lenght)
            {
                var toAdd = lenght - bytes.Length;
                bytes = bytes.PadLeft(0x0, toAdd);
            }

            return bytes;
        }

        public static string ArrayToString(this byte[] bytes)
        {
            return string.Concat(bytes.Select(b => $"{b},"));
        }


        public static string ToHexString(this byte[] bytes)
        {
            var builder = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes)
            {
                // Each byte gives exactly two uppercase digits, so {10, 255} gives "0AFF".
                builder.Append(b.ToString("X2"));
            }

            return builder.ToString();
        }

        public static byte[] NotEmpty(this byte[] bytes)
        {
            return bytes.Where(b => b != 0x00).ToArray();
        }

    }
}
