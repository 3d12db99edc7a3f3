/*
 * Writes float properties as key=value in general format using the supplied separators, and sends
 * other property types to Next.
 */
using System.Globalization;
using System.Reflection;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;

public sealed class FloatSerializeNode : ISerializationNode
{
    private readonly NumberFormatInfo _numberFormat;
    
    public ISerializationNode Next { get; set; }

    public FloatSerializeNode(NumberFormatInfo numberFormat = null)
    {
        _numberFormat = numberFormat ?? new NumberFormatInfo();
    }

    public string Serialize(PropertyInfo propertyInfo, ParameterNumberAttribute attribute, object @object)
    {
        if (propertyInfo.PropertyType != typeof(float)) return Next.Serialize(propertyInfo, attribute, @object);
        var value = (float)propertyInfo.GetValue(@object);
        // Unlike decimals, no fixed digit count applies here: 2.5f writes as "2.5", not "2.50".
        return $"{attribute.Order}={value.ToString(_numberFormat)}";
    }
}
