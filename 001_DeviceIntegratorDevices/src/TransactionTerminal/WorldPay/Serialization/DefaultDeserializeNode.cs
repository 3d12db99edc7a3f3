/*
 * Last node of the deserialization chain: it converts the text to any property type via
 * Convert.ChangeType and never consults Next.
 */
using System.Reflection;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;

public sealed class DefaultDeserializeNode : IDserializationNode
{
    public IDserializationNode Next { get; set; }
    
    public object Deserialize(PropertyInfo propertyInfo, object value)
    {
        return Convert.ChangeType(value, propertyInfo.PropertyType);
    }
}
