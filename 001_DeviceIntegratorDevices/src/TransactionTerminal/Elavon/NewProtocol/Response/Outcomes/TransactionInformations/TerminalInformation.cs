
/*
 * Carries the terminal's identifier, country code, currency code and currency exponent, and builds
 * them from a response tag list. TerminalInformationOutcomePartBuilder reads four TMS tags through
 * the injected IValueExtractor, three as strings and the exponent as a short, then passes them to
 * the TerminalInformation constructor.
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

    public sealed class TerminalInformation
    {
        public String TerminalIdentifier { get; private set; }
        public String TerminalCountryCode { get; private set; }
        public String TerminalCurrencyCode { get; private set; }
        /// <summary>
        /// Int16, unlike the other fields, because the builder reads it with GetShortOrDefault; the
        /// extractor decides what an absent tag yields.
        /// </summary>
        public Int16 TerminalCurrencyExp { get; private set; }

        /// <summary>
        /// Because this constructor is private, outside code can only create an instance through
        /// the four-argument constructor, which sets every property.
        /// </summary>
        private TerminalInformation() { }

        public TerminalInformation(string terminalIdentifier, string terminalCountryCode, string terminalCurrencyCode, short terminalCurrencyExp)
        {
            this.TerminalIdentifier = terminalIdentifier;
            this.TerminalCountryCode = terminalCountryCode;
            this.TerminalCurrencyCode = terminalCurrencyCode;
            this.TerminalCurrencyExp = terminalCurrencyExp;
        }
    }

    /// <summary>
    /// Registered with a transient lifetime. It holds only the extractor, so each Build result
    /// depends only on the tags it is given.
    /// </summary>
    [Attribute(LifetimeScope = LifetimeScope.Transient)]
    public sealed class TerminalInformationOutcomePartBuilder : IOutcomePartBuilder<TerminalInformation>
    {
        private readonly IValueExtractor _valueExtractor;

        public TerminalInformationOutcomePartBuilder(IValueExtractor valueExtractor)
        {
            _valueExtractor = valueExtractor;
        }

        public TerminalInformation Build(IEnumerable<Tag> tags)
        {
            // Each field takes the first matching tag, and later duplicates are ignored. The
            // sequence is walked once per field, four times in all.
            var terminalIdentifier = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_TERMINAL_ID)));
            var terminalCountryCode = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_TERMINAL_COUNTRY_CODE)));
            var terminalCurrencyCode = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_TERMINAL_CURRENCY_CODE)));
            var terminalCurrencyExp = _valueExtractor.GetShortOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_TERMINAL_CURRENCY_EXPONENT)));

            // The three string arguments share a type, so their order here must match the
            // constructor's; otherwise values land in the wrong properties without a compile
            // error.
            return new TerminalInformation(terminalIdentifier, terminalCountryCode, terminalCurrencyCode, terminalCurrencyExp);
        }
    }
}
