/*
 * Last serialization node: it writes key=value using the value's default string form, writes an
 * empty value for null, and never calls Next.
 */
using System.Reflection;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;

public sealed class DefaultSerializeNode : ISerializationNode
{
    public ISerializationNode Next { get; set; }
    
    public string Serialize(PropertyInfo propertyInfo, ParameterNumberAttribute attribute, object @object)
    {
        return $"{attribute.Order}={propertyInfo.GetValue(@object)}";
    }
}
