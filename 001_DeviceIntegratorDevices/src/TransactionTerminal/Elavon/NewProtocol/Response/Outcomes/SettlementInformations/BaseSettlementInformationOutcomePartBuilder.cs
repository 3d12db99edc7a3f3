/*
 * Turns the parsed tags of a response into a BaseSettlementInformation, where the settlement
 * status is the one field that must be present and valid. Build resolves the status first. That
 * step logs and throws when the status tag is missing or cannot be converted. It then reads every
 * other field by taking the first tag of its type and passing it, or null when absent, to the
 * shared value extractor's OrDefault methods.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;
using System.Linq;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes.SettlementInformations;

[DependencyAttribute]
public sealed class BaseSettlementInformationOutcomePartBuilder : IOutcomePartBuilder<BaseSettlementInformation>
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private readonly IValueExtractor _valueExtractor;

    public BaseSettlementInformationOutcomePartBuilder(IValueExtractor valueExtractor) 
        => _valueExtractor = valueExtractor;

    public BaseSettlementInformation Build(IEnumerable<Tag> tags)
    {
        // The status is resolved first, so a response without a usable status fails before any
        // other tag is read.
        var settlementStatus = GetSettlementStatus(tags);
        
        // Each lookup takes only the first tag of that type and ignores later duplicates. The
        // fields draw on both the EFT and the TMS tag sets.
        var settlementDateTime = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_SETTLE_DATE_TIME)));
        var settleResponse = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_SETTLE_RESPONSE)));
        var helpDeskNumber = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_HELP_DESK_NUMBER)));
        var batchNumber = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_BATCH_NUMBER)));
        var acquirerName = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_ACQUIRER_NAME)));
        // Only the gratuity and shift flags go through GetBoolOrDefault. Every other field stays a
        // string, amounts included, and nothing is parsed into a number here.
        var isGratuityEnabled = _valueExtractor.GetBoolOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_IS_GRATUITY_ENABLED)));
        var totalGratuityAmount = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_TOTAL_GRATUITY_AMOUNT)));
        var isShiftEnabled = _valueExtractor.GetBoolOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_IS_SHIFT_ENABLED)));

        return new BaseSettlementInformation
        (
            settlementStatus,
            settlementDateTime,
            settleResponse,
            helpDeskNumber,
            batchNumber,
            acquirerName,
            isGratuityEnabled,
            totalGratuityAmount,
            isShiftEnabled
        );
    }
    
    /// <summary>
    /// Unlike the lookups in Build, this uses null-conditional access on the tag list and in the
    /// log call. A null list therefore ends in the missing-tag InvalidOperationException and not a
    /// null-reference error.
    /// </summary>
    private SettlementStatus GetSettlementStatus(IEnumerable<Tag> tags)
    {
        var tag = tags?.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_SETTLEMENT_STATUS));

        if (tag == null)
        {
            Logger.Error("The tag '{0}' is missing in {1}", EFTTags.TAG_EFT_SETTLEMENT_STATUS, tags?.ToArray().Dump());
            throw new InvalidOperationException($"The '{EFTTags.TAG_EFT_SETTLEMENT_STATUS}' tag is missing");
        }

        // The tag's character content must map to a SettlementStatus member. If it does not, the
        // dumped tag and the enum's full name are logged and an InvalidCastException is thrown.
        if (!_valueExtractor.TryGetEnumFromCharArray(tag, out SettlementStatus value))
        {
            Logger.Error("Unable to convert tag '{0}' to enum {1}", tag.Dump(), typeof(SettlementStatus).FullName);
            throw new InvalidCastException($"The '{EFTTags.TAG_EFT_TRANSACTION_STATUS}' tag is missing");
        }

        return value;
    }
}
