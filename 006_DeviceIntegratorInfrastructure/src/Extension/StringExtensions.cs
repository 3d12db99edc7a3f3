/*
 * String helpers for decoding hex text, splitting on the platform newline and removing control
 * characters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static System.Environment;

namespace DeviceIntegrator.Infrastructure.Extension
{
    public static class StringExtensions
    {
        public static string HexStringToString(this string input)
        {
            // Expects an even number of hex digits; each pair becomes one byte, so "4142" gives
            // bytes 0x41 and 0x42, read as ASCII "AB".
            byte[] bytes = new byte[input.Length/2];
            for (int i = 0; i < input.Length; i += 2)
            {
                bytes[i/2] = System.Convert.ToByte(input.Substring(i, 2), 16);
            }

            return Encoding.ASCII.GetString(bytes);
        }

        public static IEnumerable<string> SplitLines(this string input)
        {
            // Splits only on Environment.NewLine, keeping empty entries, so two consecutive
            // newlines yield an empty line.
            return input.Split(new[] {NewLine}, System.StringSplitOptions.None);
        }

        public static string TrimControlCharacters(this string input)
        {
            return new string(input.ToCharArray().Where(c => !char.IsControl(c)).ToArray());
        }
    }
}
