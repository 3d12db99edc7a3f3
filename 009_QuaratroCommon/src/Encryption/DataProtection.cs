using System;
using System.Security.Cryptography;
using System.Text;

// Encrypt & Decrypt text string
// using Windows Data Protection
namespace Quaratro.Common.Encryption
{
    /// <summary>
    /// Protection is tied to the machine, so any account on the same machine can decrypt, but no
    /// other machine can.
    /// </summary>
    public static class DataProtection
    {
        #region Text hex conversion

        // Convert bytes to hex-string
        private static string ToHex(this byte[] data)
        {
            return ToHex(data, "");
        }

        // Convert bytes to hex-string
        private static string ToHex(this byte[] data, string prefix)
        {
            var hex = new char[]
            { '0', '1', '2', '3', '4', '5', '6', '7', '8',
                '9', 'A', 'B', 'C', 'D', 'E', 'F' };

            int i = 0, p = prefix.Length, l = data.Length;
            var chars = new char[l * 2 + p];

            for (; i < p; ++i) chars[i] = prefix[i];
            i = -1; --l; --p;
            while (i < l) { byte d = data[++i]; chars[++p] = hex[d / 16]; chars[++p] = hex[d % 16]; }
            return new string(chars, 0, chars.Length);
        }

        // Convert hex-string without trim by default
        private static byte[] FromHex(this string str)
        { return FromHex(str, 0, 0, 0); }

        // Convert hex-string with parameter: offset, step, tail
        private static byte[] FromHex(this string str, int offset, int step, int tail)
        {
            var b = new byte[(str.Length - offset - tail + step) / (2 + step)];
            int l = str.Length - tail, n = step + 1, j = 0, i = offset - n;
            while ((i += n) < l) { b[j++] = (byte)((Hex(str[i]) << 4) + Hex(str[++i])); }
            return b;
        }

        // Convert hex-char to number
        private static byte Hex(char c)
        { return (c < 'a') ? ((c < 'A') ? (byte)(c - '0') : (byte)(c - 'A' + 10)) : (byte)(c - 'a' + 10); }

        #endregion Text hex conversion

        /// <summary>
        /// Returns null for null or empty text, so an empty string does not survive a round trip.
        /// The text is encoded as UTF-16LE before protection, and Decrypt must use the same
        /// encoding.
        /// </summary>
        public static string Encrypt(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;

            // Data and entropy (optional) are byte[]
            byte[] dataIn = Encoding.Unicode.GetBytes(text);
            byte[] dataOut = ProtectedData.Protect(dataIn, null, DataProtectionScope.LocalMachine);

            // String encoded as utf16/unicode/UCS-2 little endian with 2-bytes per character, no BOM!
            return ToHex(dataOut);
        }

        /// <summary>
        /// An odd-length or tampered hex string makes Unprotect throw rather than return partial
        /// text.
        /// </summary>
        public static string Decrypt(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;

            byte[] dataOut = FromHex(text);
            byte[] dataIn = ProtectedData.Unprotect(dataOut, null, DataProtectionScope.LocalMachine);
            return Encoding.Unicode.GetString(dataIn);
        }
    }
}
