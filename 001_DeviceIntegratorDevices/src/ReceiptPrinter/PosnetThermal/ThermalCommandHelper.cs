/*
 * Static serial-protocol helpers for Posnet thermal printers. CreateCommand frames a text body
 * between ESC-led start and end bytes and can append a checksum made with the same XOR-from-255
 * rule that PosnetControlSum verifies. GetStatusEnq and GetStatusDle each clear pending input,
 * send one query byte and return the single reply byte. ReplaceSpecialChars and the private Code
 * method make text fit what the printer accepts.
 */
using DeviceIntegrator.Infrastructure.SerialPort;

using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using NLog;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal
{
    public class ThermalCommandHelper
    {
        private const byte EscByte = 27;
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// For example, "#n" without a checksum gives six bytes: ESC, 80, '#', 'n', ESC, 92. With a
        /// checksum, "A" gets "BE" inserted before the closing ESC, because 255 ^ 65 = 190.
        /// </summary>
        public static byte[] CreateCommand(string body, bool checksum = true)
        {
            Logger.Debug("Creating Posnet thermal command for '{0}' {1} checksum", body, checksum ? "with" : "without");
            byte[] array;
            int index;
            byte code1;
            byte num;
            string text;
            byte[] bytes;
            byte[] items;
            using (MemoryStream memoryStream = new MemoryStream(100))
            {
                memoryStream.WriteByte(EscByte);
                memoryStream.WriteByte(80);
                array = new byte[body.Length];
                // Code returns exactly one byte per character, so the encoded body is as long as
                // the string, and the checksum is computed over these encoded bytes, not over the
                // raw characters.
                for (index = 0; index < body.Length; ++index)
                {
                    code1 = ThermalCommandHelper.Code(body[index]);
                    array[index] = code1;
                }
                memoryStream.Write(array, 0, array.Length);
                if (checksum)
                {
                    num = byte.MaxValue;
                    items = array;
                    foreach (byte num2 in items)
                    {
                        num ^= num2;
                    }
                    text = num.ToString("X2", CultureInfo.InvariantCulture);
                    bytes = Encoding.Default.GetBytes(text);
                    memoryStream.Write(bytes, 0, bytes.Length);
                }
                memoryStream.WriteByte(EscByte);
                memoryStream.WriteByte(92);
                items = memoryStream.ToArray();
            }
            return items;
        }

        /// <summary>
        /// Reads and discards whatever the port has buffered, so that the next read gets the reply
        /// to the command sent after it. Non-whitespace residue is logged, and a null port throws
        /// ArgumentNullException.
        /// </summary>
        public static void ReadExisting(ISerialPort serial)
        {
            if (serial == null)
                throw new ArgumentNullException(nameof(serial));
            string str = serial.ReadExisting();
            if (string.IsNullOrWhiteSpace(str))
                return;
            Logger.Debug("Flushing residue ({0})... ", str);
        }

        public static byte GetStatusEnq(ISerialPort serial)
        {
            if (serial == null)
                throw new ArgumentNullException(nameof(serial));
            ThermalCommandHelper.ReadExisting(serial);
            byte[] buffer = {5};
            serial.Write(buffer, 0, buffer.Length);
            // A negative ReadByte result means no byte was returned, and this method turns that
            // into an exception instead of a status value.
            int num = serial.ReadByte();
            if (num >= 0)
                return (byte) num;
            throw new Exception("Unable to get Enq status, missing response.");
        }

        public static byte GetStatusDle(ISerialPort serial)
        {
            if (serial == null)
                throw new ArgumentNullException(nameof(serial));
            ThermalCommandHelper.ReadExisting(serial);
            byte[] buffer = {16};
            serial.Write(buffer, 0, buffer.Length);
            int num = serial.ReadByte();
            if (num >= 0)
                return (byte) num;
            throw new Exception("Unable to get Dle status, missing response.");
        }

        /// <summary>
        /// Replaces every character below a space, such as tab, CR or LF, with '_', so "a\tb"
        /// becomes "a_b". Other characters are left as they are.
        /// </summary>
        public static string ReplaceSpecialChars(string str)
        {
            var chArray = str.ToArray();
            for (var index = 0; index < chArray.Length; ++index)
            {
                if (chArray[index] < char.Parse(" "))
                    chArray[index] = '_';
            }
            return new string(chArray);
        }

        /// <summary>
        /// Polish diacritic letters map to fixed single-byte codes from the table below. Other
        /// characters are passed through as their own byte value when ASCII can represent them.
        /// </summary>
        private static byte Code(char p)
        {
            switch (p)
            {
                case 'ą':
                    return 134;
                case 'Ą':
                    return 143;
                case 'ó':
                    return 162;
                case 'Ó':
                    return 163;
                case 'ć':
                    return 141;
                case 'Ć':
                    return 149;
                case 'ź':
                    return 166;
                case 'Ź':
                    return 160;
                case 'ż':
                    return 167;
                case 'Ż':
                    return 161;
                case 'ń':
                    return 164;
                case 'Ń':
                    return 165;
                case 'ł':
                    return 146;
                case 'Ł':
                    return 156;
                case 'ę':
                    return 145;
                case 'Ę':
                    return 144;
                case 'ś':
                    return 158;
                case 'Ś':
                    return 152;
                default:
                    // A character that ASCII encoding cannot represent comes back as '?', and it
                    // is then sent as 32; for example 'x' gives 120, while '€' gives 32.
                    var bytes = Encoding.ASCII.GetBytes(new[] {p});
                    return Encoding.ASCII.GetChars(bytes).First() == '?'
                               ? (byte) 32
                               : (byte) p;
            }
        }
    }
}
