/*
 * Chain node that writes decimal properties as key=value with exactly two decimals and passes
 * other property types on to Next.
 */
using System.Globalization;
using System.Reflection;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;

public sealed class DecimalSerializeNode : ISerializationNode
{
    /// <summary>
    /// Rounds to two places: 12.5m gives "12.50" and 3.456m gives "3.46".
    /// </summary>
    private const string DECIMAL_FORMAT = "0.00";

    private readonly NumberFormatInfo _numberFormat;
    
    public ISerializationNode Next { get; set; }

    public DecimalSerializeNode(NumberFormatInfo numberFormat = null)
    {
        _numberFormat = numberFormat ?? new NumberFormatInfo();
    }

    public string Serialize(PropertyInfo propertyInfo, ParameterNumberAttribute attribute, object @object)
    {
        if (propertyInfo.PropertyType != typeof(decimal)) return Next.Serialize(propertyInfo, attribute, @object);
        var value = (decimal)propertyInfo.GetValue(@object);
        // With the serializer's format, Order 38 and 12.5m produce "38=12.50".
        return $"{attribute.Order}={value.ToString(DECIMAL_FORMAT, _numberFormat)}";
    }
}
