/*
 * Produces the byte frame that starts a VX520 transaction. Create appends, in wire order, the
 * header, terminal number, a no-additional-info flag, the amount, twenty spaces, the receipt
 * number, the additional-info length and currency indicator, and then the currency code. It passes
 * them through VX520FrameBuilder, which adds STX, ETX and the checksum.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DeviceIntegrator.Devices.TransactionTerminal.VerifoneVX520
{
    public class VX520StartTransactionFrameBuilder
    {
        private const string OUTGOING_FRAME_HEADER = "00C1";
        private const string TERMINAL_NUMBER = "00000000";
        private const string MESSAGE_WITH_NO_ADDITIONAL_INFO = "0";
        private const string ADDITIONAL_INFO_LENGTH = "00005";
        private const string ADDITIONAL_INFO_CURRENCY_INDICATOR = "01";
        private const string RECEIPT_NUMBER = "000000";
        /// <summary>
        /// Twenty spaces fill a fixed-width field between the amount and the receipt number.
        /// </summary>
        private static readonly string SPACES = new string(' ', 20);

        public List<byte> Create(decimal amount, string currencyCode)
        {
            return new VX520FrameBuilder()
                .AddString(OUTGOING_FRAME_HEADER)
                .AddString(TERMINAL_NUMBER)
                .AddString(MESSAGE_WITH_NO_ADDITIONAL_INFO)
                .AddString(AmountToString(amount))
                .AddString(SPACES)
                .AddString(RECEIPT_NUMBER)
                .AddString(ADDITIONAL_INFO_LENGTH)
                .AddString(ADDITIONAL_INFO_CURRENCY_INDICATOR)
                .AddString(currencyCode)
                .Build();
        }

        private string AmountToString(decimal amount)
        {
            // The amount is rounded to two places, midpoint away from zero, then the integer part
            // is padded to 9 digits and the fraction to 2. For example, 12.345 gives "000000012" +
            // "35", and 7 gives "000000007" + "00".
            string[] numbers = decimal.Round(amount, 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture).Split('.');
            var decimalPart = numbers[0];
            var fractionalPart = numbers.Length > 1 ? numbers[1] : string.Empty;
            return decimalPart.PadLeft(9, '0') + fractionalPart.PadRight(2, '0');
        }
    }
}
