
/*
 * Holds the merchant and cashier details read from a terminal response and builds them from its
 * tag list. MerchantInformationOutcomePartBuilder looks up seven tags: six from the TMS tag set
 * and the cashier ID from the EFT set. It converts each tag to a string through the injected
 * IValueExtractor and passes the results, in a fixed order, to the MerchantInformation
 * constructor, whose properties can't be set from outside once it is built.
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

    /// <summary>
    /// The setters are private, so after construction nothing outside the class can change these
    /// values; the public constructor is the only place they are set.
    /// </summary>
    public sealed class MerchantInformation
    {
        public String AcquirerMerchantID { get; private set; }
        public String MerchantName { get; private set; }
        public String MerchantAddress1 { get; private set; }
        public String MerchantAddress2 { get; private set; }
        public String MerchantAddress3 { get; private set; }
        public String MerchantAddress4 { get; private set; }
        public String CashierID { get; private set; }

        /// <summary>
        /// Because this constructor is private, outside code can only create an instance through
        /// the seven-argument constructor below.
        /// </summary>
        private MerchantInformation() { }

        public MerchantInformation(String acquirerMerchantId, String merchantName, String merchantAddress1, String merchantAddress2, String merchantAddress3, String merchantAddress4, String cashierId)
        {
            this.AcquirerMerchantID = acquirerMerchantId;
            this.MerchantName = merchantName;
            this.MerchantAddress1 = merchantAddress1;
            this.MerchantAddress2 = merchantAddress2;
            this.MerchantAddress3 = merchantAddress3;
            this.MerchantAddress4 = merchantAddress4;
            this.CashierID = cashierId;
        }
    }

    /// <summary>
    /// Marked for the dependency container with a transient lifetime. It holds no state but the
    /// extractor, so each Build result depends only on the tags passed in.
    /// </summary>
    [Attribute(LifetimeScope = LifetimeScope.Transient)]
    public sealed class MerchantInformationOutcomePartBuilder : IOutcomePartBuilder<MerchantInformation>
    {
        private readonly IValueExtractor _valueExtractor;

        public MerchantInformationOutcomePartBuilder(IValueExtractor valueExtractor)
        {
            _valueExtractor = valueExtractor;
        }

        public MerchantInformation Build(IEnumerable<Tag> tags)
        {
            // Each lookup takes the first tag of the wanted type, so duplicates after it are
            // ignored. When none matches, default(Tag) reaches the extractor and the extractor's
            // own fallback is used. The sequence is walked once per field, seven times in all.
            var acquirerMerchantId = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_ACQUIRER_MERCHANT_ID)));
            var merchantName = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_MERCHANT_NAME)));
            var merchantAddress1 = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_MERCHANT_ADDRESS1)));
            var merchantAddress2 = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_MERCHANT_ADDRESS2)));
            var merchantAddress3 = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_MERCHANT_ADDRESS3)));
            var merchantAddress4 = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_MERCHANT_ADDRESS4)));

            // The cashier ID is the only field here taken from the EFT tag set rather than the TMS
            // set.
            var cashierId = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_CASHIER_ID)));

            // All seven arguments are positional strings, so swapping two of them still compiles;
            // keep this order in step with the constructor.
            return new MerchantInformation(acquirerMerchantId, merchantName, merchantAddress1, merchantAddress2, merchantAddress3, merchantAddress4, cashierId);
        }
    }
}
