/*
 * Splits a response frame's payload into Tag objects. The header's first four bytes give how much
 * payload to read. That payload is then walked as repeated records of a 4-byte tag number, a
 * 4-byte content length and that many content bytes, the same layout TagsByteFactory writes. Each
 * tag number is resolved to a member of the first TagAttribute enum in this assembly that defines
 * it.
 */
using System;
using System.Collections.Generic;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Validation;
using System.Linq;

using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories
{
    [Dependency]
    public sealed class TagsExtractor : ITagsExtractor
    {
        private const int TAG_FIELD_LENGTH   = 4;
        private const int TAG_LENGTH_LENGTH  = 4;

        public IEnumerable<Tag> Extract(TcpFrame frame)
        {
            var protocolMessageLength = BitConverter.ToInt32(frame.Header.Value, 0);

            // A zero length means no tags, which also keeps the do-while below from running on an
            // empty payload.
            if (protocolMessageLength == 0)
            {
                return Enumerable.Empty<Tag>();
            }

            var enums = GetType().Assembly.SafeGetTypes().Where(x => x.IsEnum && x.HasCustomAttribute<TagAttribute>()).ToArray();
            var tags = new List<Tag>();
            // Bytes past the declared length are ignored; if the payload is shorter, Take keeps
            // what is there and the checks below reject a truncated record.
            var payload = frame.Payload.Value.Take(protocolMessageLength).ToArray();
            do
            {
                ContractValidation.Validate(() => payload.Length >= TAG_FIELD_LENGTH + TAG_LENGTH_LENGTH, "Tag header is truncated");
                var tagValue = BitConverter.ToInt32(payload.Take(TAG_FIELD_LENGTH).ToArray(), 0);
                var tagLength = BitConverter.ToInt32(payload.Skip(TAG_FIELD_LENGTH).Take(TAG_LENGTH_LENGTH).ToArray(), 0);
                var remainingLength = payload.Length - TAG_FIELD_LENGTH - TAG_LENGTH_LENGTH;
                ContractValidation.Validate(() => tagLength >= 0 && tagLength <= remainingLength,
                                            $"Tag length is not in the expected range (Min: 0 Max: {remainingLength} Value: {tagLength})");
                var tagValueContainment = payload.Skip(TAG_FIELD_LENGTH + TAG_LENGTH_LENGTH).Take(tagLength).ToArray();
                // If two tag enums define the same number, the first in assembly type order wins.
                var tagEnumType = enums.FirstOrDefault(x => Enum.IsDefined(x, tagValue));
                ContractValidation.IsNotNull(tagEnumType, @"Cannot find matched tag");
                tags.Add(new Tag((Enum)Enum.Parse(tagEnumType, tagValue.ToString()), tagValueContainment));
                // Example: a 10-byte payload holding one tag of length 2 drops 4 + 4 + 2 bytes,
                // leaves nothing and ends the loop.
                payload = payload.Skip(TAG_LENGTH_LENGTH + TAG_FIELD_LENGTH + tagLength).ToArray();
            } while (payload.Any());

            return tags;
        }
    }
}
