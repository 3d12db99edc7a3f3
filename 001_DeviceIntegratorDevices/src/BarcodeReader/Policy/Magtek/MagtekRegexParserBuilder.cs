/*
 * Fluent builder that collects an input string and a pattern and produces a MagtekRegexParser from
 * them. ForInput and ForPattern validate and store their argument, then return the same builder so
 * calls can be chained. Build checks both values again, since either setter may have been skipped,
 * and creates a new parser from the current values. The values stay on the builder between builds.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Devices.BarcodeReader.Policy.Magtek
{
    [Dependency]
    public sealed class MagtekRegexParserBuilder : IMagtekRegexParserBuilder
    {
        public string Input { get; private set; }

        public MagtekRegexPattern Pattern { get; private set; }

        public IMagtekRegexParserBuilder ForInput(string input)
        {
            ContractValidation.Strings.IsNotEmpty(input, $"Can't build Magtek parser, missing {nameof(input)}.");
            Input = input;
            return this;
        }

        public IMagtekRegexParserBuilder ForPattern(MagtekRegexPattern pattern)
        {
            ContractValidation.IsNotNull(pattern, $"Can't build Magtek parser, missing {nameof(pattern)}.");
            Pattern = pattern;
            return this;
        }

        public IMagtekRegexParser Build()
        {
            ContractValidation.Strings.IsNotEmpty(Input, "Can't build Magtek parser, missing input.");
            ContractValidation.IsNotNull(Pattern, "Can't build Magtek parser, missing pattern.");
            return new MagtekRegexParser(Input, Pattern);
        }
    }
}
