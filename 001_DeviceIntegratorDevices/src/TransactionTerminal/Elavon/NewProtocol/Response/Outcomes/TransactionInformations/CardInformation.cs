/*
 * Holds the card fields of a transaction response and fills them from tags.
 * CardInformationOutcomePartBuilder looks up nine tag types through the value extractor. Eight of
 * them are read as strings and the currency exponent is read as a short. All nine are then passed
 * by position to the public CardInformation constructor.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using System.Collections.Generic;
using System.Linq;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes.TransactionInformations
{
    public sealed class CardInformation
    {
        /// <summary>
        /// PAN is get-only, so only a constructor can set it. The other properties also have
        /// private setters, which means code inside the class could change them later.
        /// </summary>
        public string PAN { get; }
        public string CardCurrencyCode { get; private set; }
        public short CardCurrencyExp { get; private set; }
        public string CardSchemeName { get; private set; }
        public string StartDate { get; private set; }
        public string ExpiryDate { get; private set; }
        public string CardholderName { get; private set; }
        public string EMVCardExpiryDate { get; private set; }
        public string PANSequenceNumber { get; private set; }

        /// <summary>
        /// Leaves every string property null and CardCurrencyExp at zero, the default for short.
        /// </summary>
        private CardInformation() { }

        /// <summary>
        /// Arguments are stored unchanged and are not validated. Eight of the nine parameters are
        /// strings, so swapping two of them still compiles but mislabels the card data.
        /// </summary>
        public CardInformation(string pan, string cardCurrencyCode, short cardCurrencyExp, string cardSchemeName, string startDate, string expiryDate, string cardholderName, string emvCardExpiryDate, string panSequenceNumber)
        {
            PAN = pan;
            CardCurrencyCode = cardCurrencyCode;
            CardCurrencyExp = cardCurrencyExp;
            CardSchemeName = cardSchemeName;
            StartDate = startDate;
            ExpiryDate = expiryDate;
            CardholderName = cardholderName;
            EMVCardExpiryDate = emvCardExpiryDate;
            PANSequenceNumber = panSequenceNumber;
        }
    }

    [Dependency]
    public sealed class CardInformationOutcomePartBuilder : IOutcomePartBuilder<CardInformation>
    {
        private readonly IValueExtractor _valueExtractor;

        public CardInformationOutcomePartBuilder(IValueExtractor valueExtractor)
        {
            _valueExtractor = valueExtractor;
        }

        public CardInformation Build(IEnumerable<Tag>? tags)
        {
            // Each lookup takes the first tag of its type in sequence order. If no tag matches,
            // the extractor decides the result. A null tags makes the first FirstOrDefault call
            // throw ArgumentNullException.
            var Pan = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_PAN)));
            var CardCurrencyCode = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_CARD_CURRENCY_CODE)));
            // This is the only field read with GetShortOrDefault. It must stay in step with the
            // short parameter of the constructor, and the extractor decides what value a missing
            // or unparsable tag produces.
            var CardCurrencyExp = _valueExtractor.GetShortOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_CARD_CURRENCY_EXP)));
            var CardSchemeName = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_CARD_SCHEME_NAME)));
            var StartDate = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_START_DATE)));
            var ExpiryDate = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_EXPIRY_DATE)));
            var CardholderName = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_CARDHOLDER_NAME)));
            var EMVCardExpiryDate = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_EMV_CARD_EXP_DATE)));
            var PanSeqNumber = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_PAN_SEQUENCE_NUMBER)));

            // The argument order must match the constructor signature exactly: the exponent is the
            // third argument and the PAN sequence number is the last.
            return new CardInformation(Pan, CardCurrencyCode, CardCurrencyExp, CardSchemeName, StartDate, ExpiryDate, CardholderName, EMVCardExpiryDate, PanSeqNumber);
        }
    }
}
