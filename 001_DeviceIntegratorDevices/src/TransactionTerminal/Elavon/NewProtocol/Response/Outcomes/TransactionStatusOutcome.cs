/*
 * Assembles a TransactionStatusOutcome from the tags of one transaction response.
 * TransactionStatusOutcomeBuilder first resolves the transaction status tag and throws, after
 * logging, if that tag is absent or cannot be converted. It then reads the message number and
 * hands six parts to injected part builders: transaction, merchant, custom lines, card,
 * application and terminal. Every part builder receives the same tag sequence. Only the status
 * lookup fails here on a missing tag, while the other values are left to the extractor and part
 * builders.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes.TransactionInformations;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Quaratro.Common.Logs;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes
{
    using TerminalInformation = DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes.TransactionInformations.TerminalInformation;

    /// <summary>
    /// All properties are get-only and assigned once in the constructor. Through the using alias,
    /// TerminalInformation is the TransactionInformations type, which is distinct from the
    /// settlement type of the same name.
    /// </summary>
    public sealed class TransactionStatusOutcome
    {
        public int MessageNumber { get; }
        public TransactionStatusOut TransactionStatus { get; }
        public TransactionInformation TransactionInformation { get; }
        public MerchantInformation MerchantInformation { get; }
        public CustomLines CustomLines { get; }
        public CardInformation CardInformation { get; }
        public ApplicationInformation ApplicationInformation { get; }
        public TerminalInformation TerminalInformation { get; }

        public TransactionStatusOutcome(
            int messageNumber,
            TransactionStatusOut transactionStatus,
            TransactionInformation transactionInformation,
            MerchantInformation merchantInformation,
            CustomLines customLines,
            CardInformation cardInformation,
            ApplicationInformation applicationInformation,
            TerminalInformation terminalInformation)
        {
            MessageNumber = messageNumber;
            TransactionStatus = transactionStatus;
            TransactionInformation = transactionInformation;
            MerchantInformation = merchantInformation;
            CustomLines = customLines;
            CardInformation = cardInformation;
            ApplicationInformation = applicationInformation;
            TerminalInformation = terminalInformation;
        }
    }

    [Dependency]
    public sealed class TransactionStatusOutcomeBuilder
        : IOutcomeBuilder<TransactionStatusOutcome>
    {
        /// <summary>
        /// A single static logger is shared by every builder instance and is used only on the two
        /// failure paths of GetTransactionStatusOut.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IValueExtractor _valueExtractor;

        private readonly IOutcomePartBuilder<ApplicationInformation> _applicationInformationOutcomePartBuilder;
        private readonly IOutcomePartBuilder<CardInformation> _cardInformationOutcomePartBuilder;
        private readonly IOutcomePartBuilder<CustomLines> _customLinesOutcomePartBuilder;
        private readonly IOutcomePartBuilder<MerchantInformation> _merchantInformationOutcomePartBuilder;
        private readonly IOutcomePartBuilder<TerminalInformation> _terminalInformationOutcomePartBuilder;
        private readonly IOutcomePartBuilder<TransactionInformation> _transactionInformationOutcomePartBuilder;

        public TransactionStatusOutcomeBuilder(
            IValueExtractor valueExtractor,
            IOutcomePartBuilder<ApplicationInformation> applicationInformationOutcomePartBuilder,
            IOutcomePartBuilder<CardInformation> cardInformationOutcomePartBuilder,
            IOutcomePartBuilder<CustomLines> customLinesOutcomePartBuilder,
            IOutcomePartBuilder<MerchantInformation> merchantInformationOutcomePartBuilder,
            IOutcomePartBuilder<TerminalInformation> terminalInformationOutcomePartBuilder,
            IOutcomePartBuilder<TransactionInformation> transactionInformationOutcomePartBuilder)
        {
            _valueExtractor = valueExtractor;

            _applicationInformationOutcomePartBuilder = applicationInformationOutcomePartBuilder;
            _cardInformationOutcomePartBuilder = cardInformationOutcomePartBuilder;
            _customLinesOutcomePartBuilder = customLinesOutcomePartBuilder;
            _merchantInformationOutcomePartBuilder = merchantInformationOutcomePartBuilder;
            _terminalInformationOutcomePartBuilder = terminalInformationOutcomePartBuilder;
            _transactionInformationOutcomePartBuilder = transactionInformationOutcomePartBuilder;
        }

        /// <summary>
        /// The status is resolved first because it is the only step that handles a null tags
        /// through ?.. It throws in that case, so the unguarded FirstOrDefault calls below never
        /// see a null sequence. Each later lookup enumerates tags again, so a deferred query would
        /// be re-run.
        /// </summary>
        public TransactionStatusOutcome Build(IEnumerable<Tag>? tags)
        {
            var transactionStatus = GetTransactionStatusOut(tags);
            // If several message number tags are present, the first one in sequence order wins. If
            // there is none, the extractor supplies the default.
            var messageNumber = _valueExtractor.GetIntOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_MESSAGE_NUMBER)));
            var transactionInformation = _transactionInformationOutcomePartBuilder.Build(tags);
            var merchantInformation = _merchantInformationOutcomePartBuilder.Build(tags);
            var customLines = _customLinesOutcomePartBuilder.Build(tags);
            var cardInformation = _cardInformationOutcomePartBuilder.Build(tags);
            var applicationInformation = _applicationInformationOutcomePartBuilder.Build(tags);
            var terminalInformation = _terminalInformationOutcomePartBuilder.Build(tags);

            return new TransactionStatusOutcome(
                messageNumber,
                transactionStatus,
                transactionInformation,
                merchantInformation,
                customLines,
                cardInformation,
                applicationInformation,
                terminalInformation);
        }

        /// <summary>
        /// Returns the status parsed from the TAG_EFT_TRANSACTION_STATUS tag. There are two failure
        /// paths, and each is logged before throwing. A missing tag or a null tags gives
        /// InvalidOperationException. A tag that the extractor cannot convert gives
        /// InvalidCastException.
        /// </summary>
        private TransactionStatusOut GetTransactionStatusOut(IEnumerable<Tag>? tags)
        {
            var transactionStatusTag = tags?.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_TRANSACTION_STATUS));
            if (transactionStatusTag is null)
            {
                // The log lists the tag types that were present, which shows what the response did
                // contain. When tags is null, that argument is null.
                Logger.Error("The tag '{0}' is missing in {1}", EFTTags.TAG_EFT_TRANSACTION_STATUS, tags?.Select(x => x.TagType).ToArray().Dump());
                throw new InvalidOperationException($"The '{EFTTags.TAG_EFT_TRANSACTION_STATUS}' tag is missing");
            }

            // The out value is typed EFTTags, so conversion succeeds only when the extractor maps
            // the tag content to an EFTTags member. It does not parse straight into
            // TransactionStatusOut.
            if (!_valueExtractor.TryGetEnumFromCharArray(transactionStatusTag, out EFTTags eftTag))
            {
                Logger.Error("Unable to convert tag '{0}' to enum {1}", transactionStatusTag.Dump(), typeof(EFTTags).FullName);
                throw new InvalidCastException($"The '{EFTTags.TAG_EFT_TRANSACTION_STATUS}' tag is missing");
            }
            // An enum-to-enum cast keeps the underlying number, so the result is the
            // TransactionStatusOut member with the same numeric value as eftTag. If no member has
            // that number, the raw value is returned without error.
            return (TransactionStatusOut) eftTag;
        }
    }
}
