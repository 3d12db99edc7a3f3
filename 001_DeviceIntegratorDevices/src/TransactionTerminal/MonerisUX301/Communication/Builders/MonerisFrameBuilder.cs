/*
 * Accumulates one UX301 frame in a byte list that starts with STX. Callers append fields in wire
 * order and then call Build once. Build appends ETX and a checksum byte and returns the finished
 * array.
 */
using System;
using DeviceIntegrator.Devices.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Builders
{
    public class MonerisFrameBuilder
    {
        /// <summary>
        /// A builder is single-use: Build appends to this same list, so a second call would add
        /// another ETX and another checksum.
        /// </summary>
        private readonly List<byte> _frame = [MonerisFrame.STX];

        public MonerisFrameBuilder AddString(string str)
        {
            _frame.AddString(str);

            return this;
        }

        public MonerisFrameBuilder AddByte(byte @byte)
        {
            _frame.Add(@byte);

            return this;
        }

        /// <summary>
        /// App ids always take two bytes, with 0x00 as the high byte.
        /// </summary>
        public MonerisFrameBuilder AddAppId(byte @byte)
        {
            _frame.Add(0x00);
            _frame.Add(@byte);

            return this;
        }

        /// <summary>
        /// Writes a two-byte big-endian length equal to data's character count plus
        /// additionalByteLength, with null or empty data counting as 0. For example, ("001234", 5)
        /// writes 0x00 0x0B.
        /// </summary>
        public MonerisFrameBuilder AddLength(string? data, ushort additionalByteLength)
        {
            ushort length = 0;

            if (!string.IsNullOrEmpty(data))
            {
                length += (ushort)data.Length;
            }

            if (additionalByteLength != 0)
            {
                length += additionalByteLength;
            }

            var lengthBytes = BitConverter.GetBytes(length);

            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(lengthBytes);
            }

            _frame.AddRange(lengthBytes);

            return this;
        }

        public byte[] Build()
        {
            _frame.Add(MonerisFrame.ETX);
            
            // The checksum input is every byte after STX and before ETX: Skip(1) drops STX, and
            // Take(Count - 2) stops just short of the ETX appended above.
            var xor = _frame.Skip(1).Take(_frame.Count - 2).Xor();
            _frame.Add(xor);

            return _frame.ToArray();
        }
    }
}
