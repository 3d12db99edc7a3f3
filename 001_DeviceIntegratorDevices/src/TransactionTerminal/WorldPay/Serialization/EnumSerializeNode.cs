/*
 * Writes enum properties as their numeric value, for example "3=0", and forwards other types to
 * Next.
 */
using System.Reflection;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;

public sealed class EnumSerializeNode : ISerializationNode
{
    public ISerializationNode Next { get; set; }

    public string Serialize(PropertyInfo propertyInfo, ParameterNumberAttribute attribute, object @object)
    {
        if (!propertyInfo.PropertyType.IsEnum) return Next.Serialize(propertyInfo, attribute, @object);
        var value = propertyInfo.GetValue(@object);
        // Unboxing to int requires the enum's underlying type to be int.
        return $"{attribute.Order}={((int)value)}";
    }
}
