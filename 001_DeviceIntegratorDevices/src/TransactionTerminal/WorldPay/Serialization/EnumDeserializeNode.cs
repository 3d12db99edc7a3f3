/*
 * Parses enum properties from member-name or numeric text with Enum.Parse, which
 * Convert.ChangeType cannot do; other types go to Next.
 */
using System.Reflection;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;

public sealed class EnumDeserializeNode : IDserializationNode
{
    public IDserializationNode Next { get; set; }
    
    public object Deserialize(PropertyInfo propertyInfo, object value)
    {
        if (!propertyInfo.PropertyType.IsEnum) return Next.Deserialize(propertyInfo, value);
        return Enum.Parse(propertyInfo.PropertyType, (string)value);
    }
}
