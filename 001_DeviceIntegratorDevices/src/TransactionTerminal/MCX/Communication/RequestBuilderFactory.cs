/*
 * Assembles request frames for the terminal. The factory gives each request a new RequestBuilder,
 * which starts the frame with STX and the function identifier's bytes. Every Add call appends an
 * FS separator and then the field, so fields stay in call order. Build closes the frame with ETX
 * and a checksum byte computed over all bytes before it, which is the same check ResponseValidator
 * makes on replies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication
{
    [Dependency]
    public sealed class RequestBuilderFactory : IRequestBuilderFactory
    {
        public RequestBuilder Create(FunctionIdentifiers identifier)
        {
            return new RequestBuilder(identifier);
        }
    }

    public sealed class RequestBuilder
    {
        /// <summary>
        /// Holds the frame bytes in send order. Build appends to this same list, so each builder is
        /// meant to produce one frame.
        /// </summary>
        private readonly List<byte> _bytes;

        public RequestBuilder(FunctionIdentifiers identifier)
        {
            _bytes = new List<byte> { ControlMarks.STX.AsByte() };
            _bytes.AddRange(identifier.ToHexByteArray());
        }

        public RequestBuilder AddStringArgument(string value, int length)
        {
            // Characters outside ASCII become '?' under the ASCII encoder before the bytes are
            // packed to the given length.
            var bytes = Encoding.Convert(Encoding.Unicode, Encoding.ASCII, Encoding.Unicode.GetBytes(value)).Pack(length);

            _bytes.Add(ControlMarks.FS.AsByte());
            _bytes.AddRange(bytes);

            return this;
        }

        public RequestBuilder AddStringArgumentAsByteArray(string value)
        {
            _bytes.Add(ControlMarks.FS.AsByte());
            // Each char is cast straight to a byte with no packing, so only its low eight bits are
            // kept.
            _bytes.AddRange(value.ToCharArray().Select(c => (byte) c));

            return this;
        }

        public RequestBuilder AddIntArgument(int value, int length)
        {
            // The number is sent as decimal ASCII digits, e.g. 42 becomes the bytes 0x34 0x32
            // before packing.
            var bytes = Encoding.ASCII.GetBytes(value.ToString()).Pack(length);

            _bytes.Add(ControlMarks.FS.AsByte());
            _bytes.AddRange(bytes);

            return this;
        }

        public RequestBuilder AddCharArgument(char value)
        {
            _bytes.Add(ControlMarks.FS.AsByte());
            _bytes.Add((byte) value);

            return this;
        }

        public RequestBuilder AddCharArrayArgument(char[] value, int length)
        {
            // BitConverter yields two bytes per char in machine byte order, so 'A' becomes 0x41
            // 0x00 on a little-endian host.
            var bytes = value.SelectMany(BitConverter.GetBytes).ToArray().Pack(length);

            _bytes.Add(ControlMarks.FS.AsByte());
            _bytes.AddRange(bytes);

            return this;
        }

        public RequestBuilder AddTlvTag(TlvTag value)
        {
            return AddStringArgumentAsByteArray(value.ToString());
        }

        public RequestBuilder AddEmpty()
        {
            // An FS with nothing after it marks an empty field.
            _bytes.Add(ControlMarks.FS.AsByte());
            return this;
        }

        public byte[] Build()
        {
            _bytes.Add(ControlMarks.ETX.AsByte());

            var checkSum = _bytes.CalculateCheckSum();
            _bytes.Add(checkSum);

            return _bytes.ToArray();
        }
    }
}
