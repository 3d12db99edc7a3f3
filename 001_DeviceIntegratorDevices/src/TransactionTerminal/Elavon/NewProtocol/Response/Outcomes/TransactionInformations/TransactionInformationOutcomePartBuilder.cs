/*
 * Turns a flat collection of response tags into one TransactionInformation. Build first resolves
 * the entry method, which is the only mandatory tag. It then looks up each remaining field by tag
 * type and hands the match, or null when the tag is absent, to the injected value extractor, which
 * converts it to a string or short. The field lookups are independent of each other, but the entry
 * method check runs first, and a failure there aborts the whole build.
 */
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes.TransactionInformations;

[Dependency]
public sealed class TransactionInformationOutcomePartBuilder : IOutcomePartBuilder<TransactionInformation>
{
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Shared by all lookups, it does every conversion from a raw tag to a value, including the
    /// enum parse for the entry method.
    /// </summary>
    private readonly IValueExtractor _valueExtractor;

    public TransactionInformationOutcomePartBuilder(IValueExtractor valueExtractor)
    {
        _valueExtractor = valueExtractor;
    }

    /// <summary>
    /// Each FirstOrDefault scans the sequence from its start, so the input is enumerated once per
    /// field. When a tag type appears twice, only its first occurrence is used.
    /// </summary>
    public TransactionInformation Build(IEnumerable<Tag> tags)
    {
        // This runs before any optional field is read, so a null tags argument or a missing entry
        // method throws here instead of producing a partial result.
        var entryMethod = GetEntryMethod(tags);

        // A missing tag yields null from FirstOrDefault, and the extractor's OrDefault method
        // decides what value takes its place.
        var transactionDateTime = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_TXN_DATE_TIME)));
        var approvalCode = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_AUTHORISATION_CODE)));
        var acquirerCode = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_ACQUIRER_RESPONSE_CODE)));
        var currencyCode = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_TXN_CURRENCY_CODE)));
        // The exponent and the flags below go through GetShortOrDefault, so they arrive as short
        // values rather than strings.
        var currencyExponent = _valueExtractor.GetShortOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_TXN_CURRENY_EXP)));
        var totalAmount = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_TOTAL_AMOUNT)));
        var additionalAmount = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_ADDITIONAL_AMOUNT)));
        var isTaxFreeRequired = _valueExtractor.GetShortOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_IS_TAX_FREE_REQUIRED)));
        var isExchangeRateRequired = _valueExtractor.GetShortOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_IS_EXCH_RATE_UPDATE_REQUIRED)));
        var donationAmount = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_DONATION_AMOUNT)));
        var invoiceNumber = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_INVOICE_NUMBER)));
        var retrievalReferenceNumber = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_RRN)));
        var terminalStatus = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_EMV_TXN_TYPE)));
        var isDccRequired = _valueExtractor.GetShortOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_IS_DCC_TXN)));
        var foreignCurrencyAmount = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_DCC_AMOUNT)));
        var batchNumber = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_BATCH_NUMBER)));
        // Acquirer name and commission are matched against TMSTags values rather than EFTTags.
        var acquirerName = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_ACQUIRER_NAME)));
        var exchangeRate = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_CONVERSION_RATE)));
        var fxExponentApplied = _valueExtractor.GetShortOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_FX_EXPONENT_APPLIED)));
        var commission = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_COMMISSION)));
        var fxMarkUp = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_FX_MARK_UP)));
        var foreignCurrencyNumber = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_TABLE_ID)));
        var availableBalance = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_AVAILABLE_BALANCE)));
        var preAuthReferenceNumber = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_PRE_AUTH_REFERENCE_NUMBER)));
        var hostText = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_HOST_TEXT)));
        var commercialCodeData = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_COMMERCIAL_CODE_DATA)));
        var avsResponse = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_AVS_RESPONSE)));
        var partialAmount = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_PARTIAL_AMOUNT)));

        // The argument order must match the TransactionInformation constructor's parameter order.
        // Many neighbouring arguments are strings, so swapping two of them still compiles but puts
        // values in the wrong properties.
        return new TransactionInformation(
            entryMethod,
            transactionDateTime,
            approvalCode,
            acquirerCode,
            currencyCode,
            currencyExponent,
            totalAmount,
            additionalAmount,
            isTaxFreeRequired,
            isExchangeRateRequired,
            donationAmount,
            invoiceNumber,
            retrievalReferenceNumber,
            terminalStatus,
            isDccRequired,
            foreignCurrencyAmount,
            batchNumber,
            acquirerName,
            exchangeRate,
            fxExponentApplied,
            commission,
            fxMarkUp,
            foreignCurrencyNumber,
            availableBalance,
            preAuthReferenceNumber,
            hostText,
            commercialCodeData,
            avsResponse,
            partialAmount);
    }

    private EntryMethod GetEntryMethod(IEnumerable<Tag> tags)
    {
        // The null-conditional makes a null sequence produce a null tag, which the missing-tag
        // branch below then reports.
        var entryMethodTag = tags?.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_ENTRY_METHOD));

        if (entryMethodTag == null)
        {
            // Dump writes the whole tag list into the log so the missing entry method can be
            // diagnosed; when tags is null, this argument is null.
            Logger.Error("The tag '{0}' is missing in {1}", EFTTags.TAG_EFT_ENTRY_METHOD, tags?.ToArray().Dump());

            throw new InvalidOperationException($"The '{EFTTags.TAG_EFT_ENTRY_METHOD}' tag is missing");
        }

        // The tag's character data is parsed as an EFTTags value. A failed parse logs the
        // offending tag and throws InvalidCastException instead of returning a default.
        if (!_valueExtractor.TryGetEnumFromCharArray<EFTTags>(entryMethodTag, out var entryMethod))
        {
            Logger.Error("Unable to convert tag '{0}' to enum {1}", entryMethodTag.Dump(),
                typeof(EFTTags).FullName);

            throw new InvalidCastException($"The '{EFTTags.TAG_EFT_ENTRY_METHOD}' tag is missing");
        }

        // The cast keeps the underlying numeric value, so the result is the EntryMethod member
        // with the same number as the parsed EFTTags value.
        return (EntryMethod)entryMethod;
    }
}
