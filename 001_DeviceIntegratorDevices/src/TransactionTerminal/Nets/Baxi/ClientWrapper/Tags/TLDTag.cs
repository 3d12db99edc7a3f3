/*
 * Serializes one tag to bytes. The tag enum's characters come first; when a length is given, they
 * are followed by a separator, the length as four zero-padded digits, another separator, the
 * content bytes and a record separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    public sealed class TLDTag
    {
        public TLDTag(Enum tag, int lenght = LENGTH_NOT_AVAILABE, byte[] content = null)
        {
            _tag = tag;
            _lenght = lenght;
            _content = content;
        }


        public byte[] ToByteArray()
        {
            List<byte> allBytes = new List<byte>();
            // Each character from NumericValueToChar is cast to byte, so only its low eight bits
            // are kept.
            var tag = _tag.NumericValueToChar().Select(x => (byte)x);
            allBytes.AddRange(tag);

            // With the default length of -1, only the tag bytes are written and any content passed
            // in is ignored.
            if (_lenght != LENGTH_NOT_AVAILABE)
            {
                allBytes.Add((byte)Separator.UnitSeparator.ToInt());
                // Length 12 becomes "0012", written as the bytes of the characters '0', '0', '1',
                // '2'; PadLeft never shortens, so a length of 12345 writes five digits.
                var lenght = _lenght.ToString().PadLeft(LENGTH_FIELD_LENGHT, '0').Select(x => (byte)x);
                allBytes.AddRange(lenght);
                allBytes.Add((byte)Separator.UnitSeparator.ToInt());
                // Null content writes no content bytes; the length
                // field is not checked against the content.
                allBytes.AddRange(_content ?? EMPTY_BYTES);
                allBytes.Add((byte)Separator.RecordSeparator.ToInt());
            }

            return allBytes.ToArray();
        }

        private const int LENGTH_NOT_AVAILABE = -1;
        private const int LENGTH_FIELD_LENGHT = 4;
        private const char ZERO = '0';
        private readonly Enum _tag;
        private readonly int _lenght;
        private readonly byte[] _content;
        private static readonly byte[] EMPTY_BYTES = new byte[0];
    }
}
