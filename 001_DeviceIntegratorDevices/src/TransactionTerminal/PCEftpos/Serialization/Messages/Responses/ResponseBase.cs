/*
 * Holds the 7-character header shared by every response (start flag, 4-character length, command
 * code, sub code) and the sentinel widths the deserializers recognise. It also builds any response
 * type from a map of property names to text by reflection.
 */
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Validation;
using System.Reflection;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Responses;

public class ResponseBase
{
    public const string SUCCESS_RESPONSE = "1";

    /// <summary>
    /// Width sentinels: -1 takes the width from the previous field's number, and -2 derives it from
    /// the header length.
    /// </summary>
    public const int PREVIOUS_CONTAIN = -1;
    public const int CALCULATE_FROM_LENGTH = -2;

    [SerializeField(1, 1)] public string StartFlag { get; private set; }

    [SerializeField(2, 4)] public string Length { get; private set; }

    [SerializeField(3, 1)] public string CommandCode { get; private set; }

    [SerializeField(4, 1)] public string SubCode { get; private set; }

    protected ResponseBase()
    {
    }

    protected ResponseBase(
        string startFlag,
        string length,
        string commandCode,
        string subCode) : this()
    {
        StartFlag = startFlag;
        Length = length;
        CommandCode = commandCode;
        SubCode = subCode;
    }

    public static T FromDictionary<T>(Dictionary<string, string> dictionary) where T : new()
    {
        var result = new T();

        Type type = result.GetType();
        foreach (KeyValuePair<string, string> kvp in dictionary)
        {
            // Each key must name a public property carrying SerializeField; both conditions are
            // checked with ContractValidation.
            PropertyInfo propertyInfo = type.GetProperty(kvp.Key);
            ContractValidation.IsNotNull(propertyInfo, $"Property {kvp.Key} do not exist in {type.Name}");
            ContractValidation.Conditions.ShouldBeTrue(propertyInfo.HasCustomAttribute<SerializeFieldAttribute>(),
                $"Property {propertyInfo.Name} must have {nameof(SerializeFieldAttribute)}");

            // A base-class property with a private setter can show no setter when reflected
            // through the derived type, so it is looked up again on its declaring type.
            if (propertyInfo.SetMethod == null && propertyInfo.DeclaringType != null)
            {
                propertyInfo = propertyInfo.DeclaringType.GetProperty(kvp.Key);
            }


            propertyInfo?.SetValue(result, kvp.Value);
        }

        return result;
    }
}
