/*
 * Describes the settlement reply with command code 'P'. It holds success and response fields, a
 * 9-character card count, then three blocks of data, each preceded by a 3-digit size. Because each
 * block's width comes from the size before it, the offset of every later field depends on the
 * earlier sizes.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Responses;

[PCEftposMessage('P')]
public sealed class SettlementResponse : ResponseBase
{
    [SerializeField(5, 1)] public string SuccessFlag { get; private set; }

    [SerializeField(6, 2)] public string ResponseCode { get; private set; }

    [SerializeField(7, 20)] public string ResponseText { get; private set; }

    /// <summary>
    /// Offsets 30 to 38; the size of the first block follows at 39 to 41.
    /// </summary>
    [SerializeField(8, 9)] public string SettlementCardCount { get; private set; }

    [SerializeField(9, 3)] public string SettlementCardDataSize { get; private set; }

    /// <summary>
    /// Sizes "010", "000" and "004" put this block's 10 characters at 42 and TotalsDataSize at 52,
    /// leave the totals empty, and put the last size at 55 and 4 characters of purchase data at 58.
    /// </summary>
    [SerializeField(10, PREVIOUS_CONTAIN)]
    public string SettlementCardData { get; private set; }

    /// <summary>
    /// A non-numeric size counts as 0, so the next size field is read from the same offset.
    /// </summary>
    [SerializeField(11, 3)] public string TotalsDataSize { get; private set; }

    [SerializeField(12, PREVIOUS_CONTAIN)]
    public string TotalsData { get; private set; }

    [SerializeField(13, 3)] public string PurchaseAnalysisDataSize { get; private set; }

    [SerializeField(14, PREVIOUS_CONTAIN)]
    public string PurchaseAnalysisData { get; private set; }

    public bool IsValid => SuccessFlag == "1";

    public SettlementResponse(
        string startFlag,
        string length,
        string commandCode,
        string subCode,
        string successFlag,
        string responseCode,
        string responseText,
        string settlementCardCount,
        string settlementCardDataSize,
        string settlementCardData,
        string totalsDataSize,
        string totalsData,
        string purchaseAnalysisDataSize,
        string purchaseAnalysisData) : base(startFlag, length, commandCode, subCode)
    {
        SuccessFlag = successFlag;
        ResponseCode = responseCode;
        ResponseText = responseText;
        SettlementCardCount = settlementCardCount;
        SettlementCardDataSize = settlementCardDataSize;
        SettlementCardData = settlementCardData;
        TotalsDataSize = totalsDataSize;
        TotalsData = totalsData;
        PurchaseAnalysisDataSize = purchaseAnalysisDataSize;
        PurchaseAnalysisData = purchaseAnalysisData;
    }

    public SettlementResponse()
    {
    }
}

[Dependency]
public sealed class SettlementResponseDeserializer : BaseMessageDeserializer<SettlementResponse>, IMessageDeserializer
{
    public ResponseBase Deserialize(string input) => Deserialize<SettlementResponse>(input);
    bool IMessageDeserializer.CanDeserialize(char commandName, string input) => CanDeserialize(commandName, input);
}
