
/*
 * Assembles a CustomLines value from a response tag list by taking the four custom-line EFT tags
 * and converting each one through the injected value extractor. Only the extractor decides what a
 * missing tag becomes.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes.TransactionInformations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Devices.TransactionTerminal.Elavon.NewProtocol.Enums;
    using Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;
    using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
    using Attribute = DeviceIntegrator.Infrastructure.DependencyInjection.Attributes.DependencyAttribute;

    [Attribute(LifetimeScope = LifetimeScope.Transient)]
    public sealed class CustomLinesOutcomePartBuilder : IOutcomePartBuilder<CustomLines>
    {
        private readonly IValueExtractor _valueExtractor;

        public CustomLinesOutcomePartBuilder(IValueExtractor valueExtractor)
        {
            _valueExtractor = valueExtractor;
        }

        public CustomLines Build(IEnumerable<Tag> tags)
        {
            // FirstOrDefault takes the first tag of each type, so later duplicates are ignored.
            // When no tag matches, default(Tag) is passed to the extractor. The tags sequence is
            // walked once per line, so a lazily produced sequence runs four times.
            var customLine1 = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_CUSTOM_LINE1)));
            var customLine2 = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_CUSTOM_LINE2)));
            var customLine3 = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_CUSTOM_LINE3)));
            var customLine4 = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_CUSTOM_LINE4)));

            return new CustomLines(customLine1, customLine2, customLine3, customLine4);
        }
    }
}
