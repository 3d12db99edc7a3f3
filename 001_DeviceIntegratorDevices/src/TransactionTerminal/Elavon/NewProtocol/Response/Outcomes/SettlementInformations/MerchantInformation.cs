/*
 * Holds the merchant identity reported in a settlement response and builds it from TMS tags.
 * MerchantInformationOutcomePartBuilder reads six tags: name, four address lines and the acquirer
 * merchant ID. It passes the first match of each, or null, to the value extractor and hands the
 * strings to the MerchantInformation constructor in that order. No field is mandatory, so a
 * missing tag does not stop the build.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;
using System.Linq;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes.SettlementInformations;

/// <summary>
/// The values are fixed at construction, and the private setters keep outside code from changing
/// them.
/// </summary>
public sealed class MerchantInformation
{
    public string MerchantName { get; private set; }
    public string MerchantAddress1 { get; private set; }
    public string MerchantAddress2 { get; private set; }
    public string MerchantAddress3 { get; private set; }
    public string MerchantAddress4 { get; private set; }
    public string AcquirerMerchantID { get; private set; }

    /// <summary>
    /// These are six positional strings. The builder relies on this exact order, and a swap would
    /// still compile.
    /// </summary>
    public MerchantInformation(string merchantName, string merchantAddress1, string merchantAddress2, string merchantAddress3, string merchantAddress4, string acquirerMerchantId)
    {
        MerchantName = merchantName;
        MerchantAddress1 = merchantAddress1;
        MerchantAddress2 = merchantAddress2;
        MerchantAddress3 = merchantAddress3;
        MerchantAddress4 = merchantAddress4;
        AcquirerMerchantID = acquirerMerchantId;
    }
}

[DependencyAttribute]
public sealed class MerchantInformationOutcomePartBuilder : IOutcomePartBuilder<MerchantInformation>
{
    private readonly IValueExtractor _valueExtractor;

    public MerchantInformationOutcomePartBuilder(IValueExtractor valueExtractor) 
        => _valueExtractor = valueExtractor;

    /// <summary>
    /// A null tag list makes FirstOrDefault throw ArgumentNullException on the first lookup,
    /// because nothing here checks for null.
    /// </summary>
    public MerchantInformation Build(IEnumerable<Tag> tags)
    {
        var merchantName = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_MERCHANT_NAME)));
        var merchantAddress1 = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_MERCHANT_ADDRESS1)));
        var merchantAddress2 = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_MERCHANT_ADDRESS2)));
        var merchantAddress3 = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_MERCHANT_ADDRESS3)));
        var merchantAddress4 = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_MERCHANT_ADDRESS4)));
        // The local is named merchantIdAcquirer, but it becomes AcquirerMerchantID, the last
        // constructor argument.
        var merchantIdAcquirer = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(TMSTags.TAG_TMS_ACQUIRER_MERCHANT_ID)));
        
        return new MerchantInformation
        (
            merchantName,
            merchantAddress1,
            merchantAddress2,
            merchantAddress3,
            merchantAddress4,
            merchantIdAcquirer
        );
    }
}
