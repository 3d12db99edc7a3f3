/*
 * Holds the application fields of a transaction response and fills them from tags.
 * ApplicationInformationOutcomePartBuilder looks up six tag types, converts each one to a string
 * through the value extractor, and passes the results by position to the public
 * ApplicationInformation constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes.TransactionInformations
{
    public sealed class ApplicationInformation
    {
        public string ApplicationID { get; private set; }
        public string AppEffectiveDate { get; private set; }
        public string AID { get; private set; }
        public string AppPreferredName { get; private set; }
        public string AppLabel { get; private set; }
        public string AppCryptogram { get; private set; }

        /// <summary>
        /// Leaves every property null, and only code inside the class can call it.
        /// </summary>
        private ApplicationInformation() { }

        /// <summary>
        /// Values are stored exactly as given, with no null or format checks. Whatever the
        /// extractor returned for a missing tag ends up in the property.
        /// </summary>
        public ApplicationInformation(string applicationId, string appEffectiveDate, string aid, string appPreferredName, string appLabel, string appCryptogram)
        {
            ApplicationID = applicationId;
            AppEffectiveDate = appEffectiveDate;
            AID = aid;
            AppPreferredName = appPreferredName;
            AppLabel = appLabel;
            AppCryptogram = appCryptogram;
        }
    }

    [Dependency]
    public sealed class ApplicationInformationOutcomePartBuilder : IOutcomePartBuilder<ApplicationInformation>
    {
        private readonly IValueExtractor _valueExtractor;

        public ApplicationInformationOutcomePartBuilder(IValueExtractor valueExtractor)
        {
            _valueExtractor = valueExtractor;
        }

        /// <summary>
        /// Each field comes from the first tag of its type, and later duplicates are ignored. A
        /// null tags makes the LINQ FirstOrDefault call throw ArgumentNullException.
        /// </summary>
        public ApplicationInformation Build(IEnumerable<Tag>? tags)
        {
            var ApplicationId = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_APPLICATION_ID)));
            var AppEffectiveDate = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_APP_EFFECTIVE_DATE)));
            var AID = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_AID)));
            var AppPreferredName = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_APP_PREFERRED_NAME)));
            var AppLabel = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_APP_LABEL)));
            var AppCryptogram = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_APP_CRYPTOGRAM)));        

            // The constructor takes six strings by position, so swapping two arguments still
            // compiles but puts values into the wrong properties.
            return new ApplicationInformation(ApplicationId, AppEffectiveDate, AID, AppPreferredName, AppLabel, AppCryptogram);
        }
    }
}
