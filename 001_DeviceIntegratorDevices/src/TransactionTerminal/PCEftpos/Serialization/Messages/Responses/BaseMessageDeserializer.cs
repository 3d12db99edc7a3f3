/*
 * Decodes a fixed-width response string into a TResponse. It walks the TResponse properties that
 * carry SerializeField in their Order, cuts each field's width from the input, and passes the
 * name-to-text map to ResponseBase.FromDictionary. The field table and message code are read by
 * reflection once for each closed generic type.
 */
using System.Reflection;
using DeviceIntegrator.Infrastructure.Extension;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Responses;

public abstract class BaseMessageDeserializer<TResponse> where TResponse : ResponseBase
{
    /// <summary>
    /// Includes the inherited header fields (orders 1 to 4) first; a negative Length is a sentinel,
    /// not a width.
    /// </summary>
    protected static readonly Dictionary<string, int> Fields = typeof(TResponse)
        .GetProperties()
        .Where(x => x.HasCustomAttribute<SerializeFieldAttribute>())
        .OrderBy(x => x.GetCustomAttribute<SerializeFieldAttribute>().Order)
        .ToDictionary(k => k.Name, v => v.GetCustomAttribute<SerializeFieldAttribute>().Length);

    private static readonly PCEftposMessageAttribute MessageAttribute =
        typeof(TResponse).GetCustomAttribute<PCEftposMessageAttribute>();

    protected bool CanDeserialize(char commandName, string input) => MessageAttribute.Code == commandName;

    protected virtual ResponseBase Deserialize<T>(string input) where T : ResponseBase, new()
    {
        var result = new Dictionary<string, string>();
        int position = 0;

        foreach (KeyValuePair<string, int> field in Fields)
        {
            int fieldLength = field.Value;
            // The width comes from the field just decoded: a size field holding "012" makes this
            // field 12 characters, and non-numeric text gives 0.
            if (fieldLength == ResponseBase.PREVIOUS_CONTAIN)
            {
                if (!int.TryParse(result.Last().Value, out fieldLength))
                {
                    fieldLength = 0;
                }
            }

            // Short input stops decoding here, so this field and all later properties stay null
            // instead of throwing.
            if (position + fieldLength > input.Length)
            {
                break;
            }

            string fieldValue = input.Substring(position, fieldLength);
            result[field.Key] = fieldValue;

            position += fieldLength;
        }

        return ResponseBase.FromDictionary<T>(result);
    }
}
