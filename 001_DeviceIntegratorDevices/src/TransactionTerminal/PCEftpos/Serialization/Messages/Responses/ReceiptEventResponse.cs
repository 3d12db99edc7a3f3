/*
 * Describes the receipt event with command code '3', whose only body field is the receipt text,
 * plus a deserializer that replaces the base loop. Instead of a size prefix, the receipt width is
 * derived from the 4-digit header length. Any failure while cutting a field is logged together
 * with the whole input and then rethrown.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Responses;

[PCEftposMessage('3')]
public sealed class ReceiptEventResponse : ResponseBase
{
    /// <summary>
    /// Marked with the -2 sentinel, so GetFieldLength computes its width from the header Length
    /// field.
    /// </summary>
    [SerializeField(5, CALCULATE_FROM_LENGTH)]
    [LengthOffset(2+3+1+1)]
    public string ReceiptData { get; private set; }

	public ReceiptEventResponse(string startFlag,
		string length,
		string commandCode,
		string subCode) : base(startFlag, length, commandCode, subCode)
	{

	}

	public ReceiptEventResponse()
	{
	}
}

[Dependency]
public sealed class ReceiptEventResponseDeserializer : BaseMessageDeserializer<ReceiptEventResponse>,
    IMessageDeserializer
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    protected override ResponseBase Deserialize<T>(string input)
    {
        var result = new Dictionary<string, string>();
        var lengthPosition = -1;
        int position = 0;

        foreach (KeyValuePair<string, int> field in Fields)
        {
            try
            {
	            // Remembers where the header length starts (offset 1) so the receipt width can be
	            // read later.
	            if (field.Key == "Length")
	            {
		            lengthPosition = position;
	            }

                int fieldLength = GetFieldLength(input, field, lengthPosition);

                // There is no bounds check here: short input or a negative computed width makes
                // Substring throw, and the catch logs it.
                string fieldValue = input.Substring(position, fieldLength);
                result[field.Key] = fieldValue;

                position += fieldLength;
            }
            catch (Exception e)
            {
                Logger.Error(e,
                    "Exception occurred on getting the parsing field {0}:{1} from input {2}",
                    field.Key, field.Value, input);

                throw;
            }
        }

        return ResponseBase.FromDictionary<ReceiptEventResponse>(result);
    }

    /// <summary>
    /// A length of "0047" minus the fixed widths 1+4+1+1 = 7 gives 40 receipt characters;
    /// non-numeric text gives 0.
    /// </summary>
    private static int GetFieldLength(string input, KeyValuePair<string, int> field, int indexOfLength)
    {
        if (field.Value != ResponseBase.CALCULATE_FROM_LENGTH)
        {
            return field.Value;
        }

        if (int.TryParse(input.Substring(indexOfLength, Fields["Length"]), out int length))
        {
	        length -= Fields.Where(n => n.Value > 0).Sum(x => x.Value) ;
            return length;
        }

        return 0;
    }


    bool IMessageDeserializer.CanDeserialize(char commandName, string input) => CanDeserialize(commandName, input);
    public ResponseBase Deserialize(string input) => Deserialize<ReceiptEventResponse>(input);
}
