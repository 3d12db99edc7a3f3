/*
 * Describes the display event with command code 'S'. The body holds how many lines to show, their
 * width, 40 characters of text, a row of one-character key flags and a graphic code. These are
 * followed by a 3-digit size and that many characters of purchase analysis data. The shared base
 * deserializer fills it, so each offset follows from the widths in Order.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Responses;

[PCEftposMessage('S')]
public sealed class DisplayEventResponse : ResponseBase
{
    [SerializeField(5, 2)] public string NumberOfLines { get; private set; }

    [SerializeField(6, 2)] public string LineLength { get; private set; }

    /// <summary>
    /// Spans offsets 11 to 50, after the 7-character header, the 2-character line count and the
    /// 2-character line width.
    /// </summary>
    [SerializeField(7, 40)] public string DisplayText { get; private set; }

    [SerializeField(8, 1)] public string CancelKeyFlag { get; private set; }

    [SerializeField(9, 1)] public string AcceptYesKeyFlag { get; private set; }

    [SerializeField(10, 1)] public string DeclineNoKeyFlag { get; private set; }

    [SerializeField(11, 1)] public string AuthoriseKeyFlag { get; private set; }

    [SerializeField(12, 1)] public string InputDataFieldKey { get; private set; }

    [SerializeField(13, 1)] public string OKKeyFlag { get; private set; }

    [SerializeField(14, 1)] public string Reserved1 { get; private set; }

    [SerializeField(15, 1)] public string Reserved2 { get; private set; }

    [SerializeField(16, 1)] public string GraphicCode { get; private set; }


    /// <summary>
    /// Occupies offsets 60 to 62; its text, parsed as a number, sets the width of the next field.
    /// </summary>
    [SerializeField(17, 3)] public string PurchaseAnalysisDataSize { get; private set; }

    /// <summary>
    /// Starts at offset 63: a size of "005" takes the next 5 characters and a non-numeric size
    /// takes none. Input too short for the declared size leaves this null.
    /// </summary>
    [SerializeField(18, PREVIOUS_CONTAIN)]
    public string PurchaseAnalysisData { get; private set; }

    public DisplayEventResponse(string startFlag,
        string length,
        string commandCode,
        string subCode,
        string numberOfLines,
        string lineLength,
        string displayText,
        string cancelKeyFlag,
        string acceptYesKeyFlag,
        string declineNoKeyFlag,
        string authoriseKeyFlag,
        string inputDataFieldKey,
        string okKeyFlag,
        string reserved1,
        string reserved2,
        string graphicCode,
        string purchaseAnalysisDataSize,
        string purchaseAnalysisData) :
        base(startFlag, length, commandCode, subCode)
    {
        NumberOfLines = numberOfLines;
        LineLength = lineLength;
        DisplayText = displayText;
        CancelKeyFlag = cancelKeyFlag;
        AcceptYesKeyFlag = acceptYesKeyFlag;
        DeclineNoKeyFlag = declineNoKeyFlag;
        AuthoriseKeyFlag = authoriseKeyFlag;
        InputDataFieldKey = inputDataFieldKey;
        OKKeyFlag = okKeyFlag;
        Reserved1 = reserved1;
        Reserved2 = reserved2;
        GraphicCode = graphicCode;
        PurchaseAnalysisDataSize = purchaseAnalysisDataSize;
        PurchaseAnalysisData = purchaseAnalysisData;
    }

    /// <summary>
    /// Used by FromDictionary, which sets each property by reflection instead of through the full
    /// constructor.
    /// </summary>
    public DisplayEventResponse()
    {
    }
}

[Dependency]
public sealed class DisplayEventResponseDeserializer : BaseMessageDeserializer<DisplayEventResponse>,
    IMessageDeserializer
{
    bool IMessageDeserializer.CanDeserialize(char commandName, string input) => CanDeserialize(commandName, input);

    public ResponseBase Deserialize(string input) => Deserialize<DisplayEventResponse>(input);
}
