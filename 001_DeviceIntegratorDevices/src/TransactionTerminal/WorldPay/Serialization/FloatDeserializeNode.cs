/*
 * Parses float properties from reply text with the given number format, independent of the current
 * culture, and passes other types to Next.
 */
using System.Globalization;
using System.Reflection;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;

public sealed class FloatDeserializeNode : IDserializationNode
{
    private readonly NumberFormatInfo _numberFormat;
    
    public IDserializationNode Next { get; set; }

    public FloatDeserializeNode(NumberFormatInfo numberFormat = null)
    {
        // Without a format, culture-independent defaults apply, with '.' as the decimal separator.
        _numberFormat = numberFormat ?? new NumberFormatInfo();
    }

    public object Deserialize(PropertyInfo propertyInfo, object value)
    {
        if (propertyInfo.PropertyType != typeof(float)) return Next.Deserialize(propertyInfo, value);
        return float.Parse((string)value, _numberFormat);
    }
}
