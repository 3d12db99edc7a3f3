/*
 * Pairs a parsed tag enum value with its raw content bytes, in the form the extractor produces
 * them.
 */
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories
{
    public sealed class Tag
    {
        public Tag(Enum tagType, byte[] value)
        {
            TagType = tagType;
            Value = value;
        }

        public Enum TagType { get; }

        public byte[] Value { get; }
    }
}
