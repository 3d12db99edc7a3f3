/*
 * Composes low-level CRT-591 commands into card-handling steps and turns the activation reply into
 * a card number. ActivateCard checks the card-type byte of the reply, cuts out the UID bytes and
 * formats them. The result is plain hex, byte-reversed hex, or a decimal string parsed from one of
 * those.
 */
using NLog;
using System;
using System.Globalization;

namespace DeviceIntegrator.Devices.CardSupplier.CRT591.Communication
{
    internal static class Crt591Operations
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public static void InitializeDevice(uint hdle, out Crt591DeviceStatus status)
        {
            status = Crt591DllWrapper.InitializeDevice(hdle);
        }

        public static void MoveToRfPosition(uint hdle)
        {
            Crt591DllWrapper.MoveToRfPosition(hdle);
        }

        public static void DeactivateAndMoveToBin(uint hdle)
        {
            // Moves the card back to the RF position before powering it down and binning it. An
            // exception at any step ends the sequence, and the card stays wherever it was when it
            // stopped.
            Crt591DllWrapper.MoveToRfPosition(hdle);
            Crt591DllWrapper.DeactivateCard(hdle);

            Crt591DllWrapper.MoveToCardBin(hdle);
        }

        public static void MoveToFrontWithHold(uint hdle)
        {
            Crt591DllWrapper.MoveToFrontWithHold(hdle);
        }

        public static string ActivateCard(uint hdle, CardNumberFormat cardFormat, out Crt591DeviceStatus status)
        {
            status = Crt591DllWrapper.ActivateCard(hdle, out var cardData);

            // cardData[0] is the card type, and only Mifare ('M') is accepted. The buffer from
            // Execute is 1024 bytes, so this index is in range.
            if (cardData[0] != Crt591Constants.MifareCardType)
            {
                throw new Crt591CardNotSupportedException();
            }

            var cardRawUid = GetHexCardNumber(cardData, cardFormat);

            if (cardFormat == CardNumberFormat.Hex || cardFormat == CardNumberFormat.ReversedHex)
            {
                Logger.Info("Card UID: {CardUid} activated", cardRawUid);
                return cardRawUid;
            }

            // The decimal path parses the hex UID as a signed 64-bit value, for example "01020304"
            // gives 16909060. More than 16 hex digits fails and throws; exactly 16 digits with the
            // top bit set parse to a negative number.
            if (!long.TryParse(cardRawUid, NumberStyles.HexNumber, null, out var cardUidLong))
            {
                throw new InvalidCastException($"Unable to convert '{cardRawUid}' to long");
            }

            var cardUid = cardUidLong.ToString();

            Logger.Info("Card UID: {CardUid} activated", cardUid);
            return cardUid;
        }

        public static bool CheckIfNoCardInTheFront(uint hdle)
        {
            return Crt591DllWrapper.GetSensorStatus(hdle) == Crt591Constants.NoCardInFront;
        }

        private static string GetHexCardNumber(byte[] cardData, CardNumberFormat cardFormat)
        {
            // Relies on this layout: byte 3 holds the UID length and the UID starts at byte 4.
            if (cardData.Length < 4)
            {
                throw new ArgumentException($"Received card data is too short (length = {cardData.Length})");
            }

            var cardNumberLength = cardData[3];

            // The +5 also requires one byte past the UID, so a length of 4 needs at least 9 bytes.
            // cardNumberLength is a byte, so at most 260 bytes are needed, which the 1024-byte
            // buffer covers.
            if (cardData.Length < cardNumberLength + 5)
            {
                throw new ArgumentException($"Received card data is too short (expected = {cardNumberLength + 5}, but was {cardData.Length})");
            }

            var rawCardNumber = new byte[cardNumberLength];
            Array.Copy(cardData, 4, rawCardNumber, 0, cardNumberLength);

            // Convert.ToHexString gives uppercase digits with no separators, for example bytes 04
            // A1 give "04A1".
            var cardRawUid = Convert.ToHexString(rawCardNumber, 0, cardNumberLength);

            // Decimal reuses the unreversed hex; every other format, ReversedHex included, gets
            // the byte-reversed string.
            if (cardFormat == CardNumberFormat.Hex || cardFormat == CardNumberFormat.Decimal)
            {
                return cardRawUid;
            }

            // Reverses whole bytes, not characters: 01 02 03 04 gives "04030201".
            Array.Reverse(rawCardNumber);

            return Convert.ToHexString(rawCardNumber, 0, cardNumberLength);
        }
    }
}
