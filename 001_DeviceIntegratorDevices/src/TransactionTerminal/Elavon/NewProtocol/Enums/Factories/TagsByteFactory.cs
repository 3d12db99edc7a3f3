/*
 * Serialises a tag into its wire form: a 4-byte tag field, a 4-byte content length from
 * BitConverter, and the content packed to that length. Each public method turns its content into
 * bytes, using ASCII for text and BitConverter for ints. The length comes from
 * ContentLengthEvaluator, or from EvaluateLength for the overloads taking a RangeOption. Every
 * path rejects an enum type lacking TagAttribute.
 */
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

        public byte[] CreateWithCharTag(Enum tag, char[] content)
        {
            ContractValidation.Validate(() => tag.GetType().HasCustomAttribute<TagAttribute>(), "Enum is not a tag");

            // Length rules come from the enum member; here the char count is what a ranged tag is
            // checked against.
            var tagContentLength = ContentLengthEvaluator.EvaluateTagLength(tag, content.Length);
            var tagBytes = tag.HexToByteArray(TAG_FIELD_LENGTH);
            var tagContentLengthBytes = BitConverter.GetBytes(tagContentLength); // 4 bytes
            // Chars go through UTF-16 and are re-encoded as ASCII, so a non-ASCII char becomes
            // '?'; {'0','1'} gives bytes 0x30 0x31.
            var tagContent = Encoding.Convert(Encoding.Unicode, Encoding.ASCII, Encoding.Unicode.GetBytes(content)).Pack(tagContentLength);
            var result = tagBytes.Concat(tagContentLengthBytes).Concat(tagContent);
            return result.ToArray();
        }

        /// <summary>
        /// Without a RangeOption a ranged tag takes the string length itself, which must fall
        /// within the range.
        /// </summary>
        public byte[] CreateWithStringTag(Enum tag, string content)
            => Create(tag, ContentLengthEvaluator.EvaluateTagLength(tag, content.Length), Encoding.ASCII.GetBytes(content));

        /// <summary>
        /// A tag with a fixed length keeps it; a ranged tag takes the bound the option picks, so
        /// Max pads the content with zero bytes up to the tag's maximum.
        /// </summary>
        public byte[] CreateWithStringTag(Enum tag, string content, RangeOption option, int customLength = 0)
            => Create(tag, EvaluateLength(tag, content.Length, option, customLength), Encoding.ASCII.GetBytes(content));

        /// <summary>
        /// The number goes out as its little-endian bytes packed to the tag length, the form
        /// IValueExtractor.GetInt reads back.
        /// </summary>
        public byte[] CreateWithIntTag(Enum tag, int content)
            => Create(tag, ContentLengthEvaluator.EvaluateTagLength(tag, sizeof(int)), BitConverter.GetBytes(content));

        /// <summary>
        /// The content length passed on is sizeof(int), 4, so without a range bound picked by
        /// option a ranged int tag must allow 4.
        /// </summary>
        public byte[] CreateWithIntTag(Enum tag, int content, RangeOption option, int customLength = 0)
            => Create(tag, EvaluateLength(tag, sizeof(int), option, customLength), BitConverter.GetBytes(content));

        /// <summary>
        /// A member with only a RangeAttribute takes the bound picked by option; a member with a
        /// LengthAttribute, with or without a range, keeps its fixed length.
        /// </summary>
        private static int EvaluateLength(Enum tag, int contentLength, RangeOption option, int customLength)
            => tag.MemberHasAttribute<RangeAttribute>() && !tag.MemberHasAttribute<LengthAttribute>()
                ? ContentLengthEvaluator.EvaluateTagRange(option, customLength, tag.GetMemberAttribute<RangeAttribute>())
                : ContentLengthEvaluator.EvaluateTagLength(tag, contentLength);

        private static byte[] Create(Enum tag, int length, byte[] content)
        {
            ContractValidation.Validate(() => tag.GetType().HasCustomAttribute<TagAttribute>(), "Enum is not a tag");
            return tag.HexToByteArray(TAG_FIELD_LENGTH).Concat(BitConverter.GetBytes(length)).Concat(content.Pack(length)).ToArray();
        }
    }
}
