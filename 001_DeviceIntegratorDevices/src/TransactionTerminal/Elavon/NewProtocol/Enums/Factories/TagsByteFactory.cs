using System;
using System.Linq;
using System.Text;

using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Validation;

using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories
{
    [Dependency]
    public sealed class TagsByteFactory : ITagsByteFactory
    {
        private const int TAG_FIELD_LENGTH = 4;

        /// <summary>
        /// Frame layout: 4 tag bytes, then the content length as a 4-byte little-endian int on
        /// typical platforms, then the content packed to that length.
        /// </summary>
        public byte[] CreateWithCharTag(Enum tag, char[] content)
        {
            ContractValidation.Validate(() => tag.GetType().HasCustomAttribute<TagAttribute>(), "Enum is not a tag");

            var tagContentLength = ContentLengthEvaluator.EvaluateTagLength(tag, content.Length);
            var tagBytes = tag.HexToByteArray(TAG_FIELD_LENGTH);
            // With a fixed length of 2 and content "01" this writes 02 00 00 00.
            var tagContentLengthBytes = BitConverter.GetBytes(tagContentLength); // 4 bytes
            // Content is converted to ASCII one byte per char, so non-ASCII characters do not
            // survive, then packed to the evaluated length.
            var tagContent = Encoding.Convert(Encoding.Unicode, Encoding.ASCII, Encoding.Unicode.GetBytes(content)).Pack(tagContentLength);
            var result = tagBytes.Concat(tagContentLengthBytes).Concat(tagContent);
            return result.ToArray();
        }
    }
}
