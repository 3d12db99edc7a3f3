/*
 * Builds one VX520 frame as bytes. The frame starts with STX, fields are appended in call order,
 * and Build closes it with ETX and an XOR checksum over everything after STX, ETX included. Build
 * adds to the internal list and returns that same list, so each builder is meant for one frame.
 */
using DeviceIntegrator.Devices.Extensions;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DeviceIntegrator.Devices.TransactionTerminal.VerifoneVX520
{
    public class VX520FrameBuilder
    {
        private readonly List<byte> frame = new List<byte> { VX520Frame.STX };

        public VX520FrameBuilder AddString(string str)
        {
            frame.AddString(str);
            return this;
        }

        public VX520FrameBuilder AddDecimalAsString(decimal number, int decimalPartWidth, int fractionalPartWidth)
        {
            string[] numbers = number.ToString(CultureInfo.InvariantCulture).Split('.');
            var decimalPart = numbers[0];
            var fractionalPart = numbers.Length > 1 ? numbers[1] : string.Empty;
            // The widths are minimums and no rounding happens: 12.5 with widths 9 and 2 gives
            // "000000012" + "50", while 1.234 gives a three-digit fraction, "234", that is not
            // cut.
            string endAmount = decimalPart.PadLeft(decimalPartWidth, '0') + fractionalPart.PadRight(fractionalPartWidth, '0');
            frame.AddString(endAmount);
            return this;
        }

        public List<byte> Build()
        {
            frame.Add(VX520Frame.ETX);

            // Skip(1) drops STX and Take(Count - 1) keeps every remaining byte, so the checksum
            // covers the fields and the ETX just added.
            var xor = frame.Skip(1).Take(frame.Count - 1).Xor();
            frame.Add(xor);

            return frame;
        }
    }
}
