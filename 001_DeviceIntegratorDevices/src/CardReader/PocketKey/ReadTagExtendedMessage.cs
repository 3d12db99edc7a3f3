/*
 * Decodes a card-scan frame's payload again on every property read. Payload[0] gives the
 * card-number length N, the card number fills bytes 1 to N, and two four-byte locker blocks start
 * at N + 3 and N + 7. The card number comes out as upper-case hex without separators. Each locker
 * block yields a closed flag and an optional number.
 */
using System;
using NLog;

namespace DeviceIntegrator.Devices.CardReader.PocketKey
{
    public class ReadTagExtendedMessage : PocketKeyMessage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public string CardNumber => ReadCardNumber();

        public bool IsLockerOneClosed => ReadLockerOneIsClosed();

        public int? LockerOneNumber => ReadLockerOneNumber();

        public bool IsLockerTwoClosed => ReadLockerTwoIsClosed();

        public int? LockerTwoNumber => ReadLockerTwoNumber();

        private bool ReadLockerOneIsClosed()
        {
            byte[] lockerBytes = GetLockerPart(3, "one");

            return (lockerBytes[2] & 0x80) == 0x80;
        }

        private int? ReadLockerOneNumber()
        {
            byte[] lockerBytes = GetLockerPart(3, "one");
            // Bit 7 of byte 2 is the closed flag. The rest of byte 2 is the high byte and byte 3
            // the low byte on a little-endian host. Example: 0x81 and 0x05 give 0x0105, which is
            // 261. Zero means there is no locker.
            lockerBytes[2] = (byte)((lockerBytes[2] & 0x7F));
            //read number
            var lockerNumber = BitConverter.ToInt32(new[] { lockerBytes[3], lockerBytes[2], (byte)0x00, (byte)0x00 }, 0);
            return lockerNumber == 0 ? (int?)null : lockerNumber;
        }

        private bool ReadLockerTwoIsClosed()
        {
            byte[] lockerBytes = GetLockerPart(7, "two");

            return (lockerBytes[2] & 0x80) == 0x80;
        }

        private int? ReadLockerTwoNumber()
        {
            byte[] lockerBytes = GetLockerPart(7, "two");
            lockerBytes[2] = (byte)((lockerBytes[2] & 0x7F));
            //read number
            var lockerNumber = BitConverter.ToInt32(new[] { lockerBytes[3], lockerBytes[2], (byte)0x00, (byte)0x00 }, 0);
            return lockerNumber == 0 ? (int?)null : lockerNumber;
        }

        /// <summary>
        /// A block counts only when its first byte is zero; otherwise the warning is logged and an
        /// all-zero block is returned, which reads as open with no number. The block is a copy, so
        /// callers may change it without touching Payload.
        /// </summary>
        private byte[] GetLockerPart(int startIndex, string num)
        {
            int index = Payload[0] + startIndex;
            var lockerBytes = new byte[4];
            Array.Copy(Payload, index, lockerBytes, 0, 4);
            if (lockerBytes[0] == 0x00)
            {
                return lockerBytes;
            }
            else
            {
                Logger.Warn("PocketKey: Error on read locker " + num + " number - ignore message");
                return new byte[4];
            }
        }


        private string ReadCardNumber()
        {
            var numberBytes = new byte[Payload[0]];
            Array.Copy(Payload, 1, numberBytes, 0, Payload[0]);
            return BitConverter.ToString(numberBytes, 0).Replace("-", "");
        }
    }
}
