/*
 * Parses the 30-byte VX520 transaction response. It checks the length, STX, the incoming header,
 * ETX and the XOR checksum with FluentAssertions, reads the amount from fixed positions and maps
 * the result byte to a code. Any failure, whether a failed assertion, unparsable digits or an
 * unknown code, is wrapped in VX520TransactionResponseFrameParseException. The constants give the
 * layout: STX at 0, header at 1 to 4, integer amount at 15 to 22, fraction at 23 and 24, result at
 * 27, ETX at 28 and checksum at 29. VX520Terminal reads FRAME_LENGTH bytes before calling Parse.
 */
using DeviceIntegrator.Devices.Extensions;
using FluentAssertions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DeviceIntegrator.Devices.TransactionTerminal.VerifoneVX520
{
    public class VX520TransactionResponseFrameParser
    {
        public const int FRAME_LENGTH = 30;
        public const int STX_POSITION = 0;
        public const int HEADER_POSITION = 1;
        public const string INCOMMING_MESSAGE_HEADER = "00D1";
        public const int HEADER_LENGTH = 4;
        public const int AMOUNT_DECIMAL_PART_POSITION = 15;
        public const int AMOUNT_DECIMAL_PART_LENGTH = 8;
        public const int AMOUNT_FRACTIONAL_PART_POSITION = 23;
        public const int AMOUNT_FRACTIONAL_PART_LENGTH = 2;
        public const int TRANSACTION_RESULT_POSITION = 27;
        public const int ETX_POSITION = 28;
        public const int XOR_POSITION = 29;

        public VX520TransactionResult Parse(List<byte> frame)
        {
            try
            {
                // The length is checked first, so every fixed index used below is in range.
                frame.Count.Should().Be(FRAME_LENGTH);
                frame[STX_POSITION].Should().Be(VX520Frame.STX);
                frame.Skip(HEADER_POSITION).Take(HEADER_LENGTH).AsString().Should().Be(INCOMMING_MESSAGE_HEADER);
                decimal amount = ParseAmount(frame);
                VX520TransactionResultCode transactionResult = ByteToTransactionResultCode(frame[TRANSACTION_RESULT_POSITION]);
                frame[ETX_POSITION].Should().Be(VX520Frame.ETX);
                // Skip(1).Take(28) covers bytes 1 to 28, header through ETX, which is the same
                // span VX520FrameBuilder checksums on outgoing frames.
                byte xor = frame.Skip(1).Take(ETX_POSITION).Xor();
                frame[XOR_POSITION].Should().Be(xor);

                return new VX520TransactionResult
                {
                    TransactionResult = transactionResult,
                    Amount = amount
                };
            }
            catch (Exception ex)
            {
                throw new VX520TransactionResponseFrameParseException(ex);
            }
        }

        private static decimal ParseAmount(List<byte> frame)
        {
            // For example, digits "00001234" and "56" become 1234 + 56 / 100 = 1234.56.
            string decimalAmount = frame.Skip(AMOUNT_DECIMAL_PART_POSITION).Take(AMOUNT_DECIMAL_PART_LENGTH).AsString();
            string decimalFraction = frame.Skip(AMOUNT_FRACTIONAL_PART_POSITION).Take(AMOUNT_FRACTIONAL_PART_LENGTH).AsString();
            var decimalResult = decimal.Parse(decimalAmount, CultureInfo.InvariantCulture);
            // For text made only of digits, this culture gives the same value as the invariant one
            // used for the integer part.
            var fractionalResult = decimal.Parse(decimalFraction, CultureInfo.InstalledUICulture);
            return decimalResult + (fractionalResult / 100M);
        }

        private VX520TransactionResultCode ByteToTransactionResultCode(byte b)
        {
            switch (b)
            {
                // Byte 0x30 maps to OK, and 0x31 to 0x39 and 0x41 map to the failure codes; any
                // other byte reaches the throw below, which Parse wraps.
                case 0x30: return VX520TransactionResultCode.OK;
                case 0x31: return VX520TransactionResultCode.NotOk;
                case 0x32: return VX520TransactionResultCode.CurrencyWrong;
                case 0x33: return VX520TransactionResultCode.ProductInfoWrong;
                case 0x34: return VX520TransactionResultCode.PriceRateCheckFailed;
                case 0x35: return VX520TransactionResultCode.TotalAmountNotEqualToSumSubtotals;
                case 0x36: return VX520TransactionResultCode.SyntaxErrorTransactionFailed;
                case 0x37: return VX520TransactionResultCode.AmountNotAllowed;
                case 0x38: return VX520TransactionResultCode.AmountTooHigh;
                case 0x39: return VX520TransactionResultCode.InvalidMessageVersionNumber;
                case 0x41: return VX520TransactionResultCode.TerminalBusy;
            }
            throw new Exception("Unknown transaction result code");
        }
    }
}
