/*
 * Chain node that turns reply text into a decimal for decimal-typed properties and hands every
 * other property to Next, which therefore must be set.
 */
using System.Globalization;
using System.Reflection;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;

public sealed class DecimalDeserializeNode : IDserializationNode
{
    private readonly NumberFormatInfo _numberFormat;
    
    public IDserializationNode Next { get; set; }

    public DecimalDeserializeNode(NumberFormatInfo numberFormat = null)
    {
        // A null format falls back to culture-independent defaults.
        _numberFormat = numberFormat ?? new NumberFormatInfo();
    }

    public object Deserialize(PropertyInfo propertyInfo, object value)
    {
        if (propertyInfo.PropertyType != typeof(decimal)) return Next.Deserialize(propertyInfo, value);
        return decimal.Parse((string)value, _numberFormat);
    }
}
