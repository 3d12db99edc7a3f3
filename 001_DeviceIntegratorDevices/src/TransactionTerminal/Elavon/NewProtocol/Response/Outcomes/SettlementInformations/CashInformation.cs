/*
 * Holds the cash totals of a settlement and builds them from response tags.
 * CashInformationOutcomePartBuilder looks up ten EFT tags, an amount and a count for each of
 * cashback, debit, credit, sales void and refunds void. It passes each first match, or null, to
 * the shared value extractor and gives the resulting strings to the CashInformation constructor in
 * that order. None of these tags is required, so unlike the settlement status, an absent tag never
 * throws.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories;
using System.Linq;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes.SettlementInformations;

/// <summary>
/// Outside code cannot change the values: the setters are private and only the constructor assigns
/// them. Amounts and counts stay as the strings the extractor returned.
/// </summary>
public sealed class CashInformation
{
    public string CashbacksAmount { get; private set; }
    public string CashbacksCount { get; private set; }
    public string DebitAmount { get; private set; }
    public string DebitCount { get; private set; }
    public string CreditAmount { get; private set; }
    public string CreditCount { get; private set; }
    public string SalesVoidAmount { get; private set; }
    public string SalesVoidCount { get; private set; }
    public string RefundsVoidAmount { get; private set; }
    public string RefundsVoidCount { get; private set; }

    /// <summary>
    /// The ten arguments are all positional strings, so swapping two of them still compiles. The
    /// builder must pass them in exactly this order.
    /// </summary>
    public CashInformation(string cashbacksAmount, string cashbacksCount, string debitAmount, string debitCount, string creditAmount, 
        string creditCount, string salesVoidAmount, string salesVoidCount, string refundsVoidAmount, string refundsVoidCount)
    {
        CashbacksAmount = cashbacksAmount;
        CashbacksCount = cashbacksCount;
        DebitAmount = debitAmount;
        DebitCount = debitCount;
        CreditAmount = creditAmount;
        CreditCount = creditCount;
        SalesVoidAmount = salesVoidAmount;
        SalesVoidCount = salesVoidCount;
        RefundsVoidAmount = refundsVoidAmount;
        RefundsVoidCount = refundsVoidCount;
    }
}

/// <summary>
/// Picked up for dependency injection through the attribute. Its only state is the injected
/// extractor, and Build does not modify it.
/// </summary>
[DependencyAttribute]
public sealed class CashInformationOutcomePartBuilder : IOutcomePartBuilder<CashInformation>
{
    private readonly IValueExtractor _valueExtractor;

    public CashInformationOutcomePartBuilder(IValueExtractor valueExtractor) 
        => _valueExtractor = valueExtractor;

    /// <summary>
    /// There is no null guard on tags. A null list makes the first FirstOrDefault call throw
    /// ArgumentNullException.
    /// </summary>
    public CashInformation Build(IEnumerable<Tag> tags)
    {
        // The cashback values come from the TOTAL_CASH_BACK tags even though the properties are
        // named Cashbacks. Matching is by tag type alone, and the first match wins.
        var cashbackAmount = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_TOTAL_CASH_BACK_AMOUNT)));
        var cashbackCount = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_TOTAL_CASH_BACK_COUNT)));
        var debitAmount = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_TOTAL_DEBIT_AMOUNT)));
        var debitCount = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_TOTAL_DEBIT_COUNT)));
        var creditAmount = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_TOTAL_CREDIT_AMOUNT)));
        var creditCount = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_TOTAL_CREDIT_COUNT)));
        var salesVoidAmount = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_TOTAL_SALES_VOID_AMOUNT)));
        var salesVoidCount = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_TOTAL_SALES_VOID_COUNT)));
        var refundsVoidAmount = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_TOTAL_REFUNDS_VOID_AMOUNT)));
        var refundsVoidCount = _valueExtractor.GetStringOrDefault(tags.FirstOrDefault(x => x.TagType.Equals(EFTTags.TAG_EFT_TOTAL_REFUNDS_VOID_COUNT)));

        // The order here must mirror the constructor's parameter order, pairing each amount with
        // its count.
        return new CashInformation
        (
            cashbackAmount,
            cashbackCount,
            debitAmount,
            debitCount,
            creditAmount,
            creditCount,
            salesVoidAmount,
            salesVoidCount,
            refundsVoidAmount,
            refundsVoidCount
        );
    }
}
