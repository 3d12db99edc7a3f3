/*
 * Reads a terminal reply made of number=value pairs into a new instance of a WorldPaySerializable
 * type. It first collects the pairs into a key-to-text map by pattern matching. It then builds the
 * object through its parameterless constructor. Each ParameterNumber property with a matching key
 * is passed through a chain of enum, float and decimal nodes that ends in a default converter.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;

[Dependency]
public sealed class WorldPayDeserializer : IWorldPayDeserializer
{
    /// <summary>
    /// Values may contain letters, digits, spaces, '&lt;', '&gt;', '/' and one optional ',' or '.'
    /// group; any other character, a line break included, ends the match, so "3=0\r\n99=0" yields
    /// two pairs.
    /// </summary>
    private const string PARAMETER_REGEXP = @"\d+=[<>/0-9A-Za-z ]+([,.][<>/0-9A-Za-z ]+)?";
    private const int KEY_INDEX = 0;
    private const int VALUE_INDEX = 1;
    private const char KEY_VALUE_SEPARATOR = '=';
    
    private readonly IDserializationNode _dserialization;

    public WorldPayDeserializer()
    {
        //instantiate en chain to deserialize data properties
        var defaultSerializeNode = new DefaultDeserializeNode();
            
        // A fixed '.' separator and no grouping keep parsing independent of the machine's culture.
        var numberFormat = new System.Globalization.NumberFormatInfo
        {
            CurrencyDecimalSeparator = ".",
            CurrencyGroupSeparator = string.Empty,
            NumberDecimalSeparator = ".",
            NumberGroupSeparator = string.Empty,
        };

        var decimalSerializeNode = new DecimalDeserializeNode(numberFormat)
        {
            Next = defaultSerializeNode
        };

        var floatSerializeNode = new FloatDeserializeNode(numberFormat)
        {
            Next = decimalSerializeNode
        };

        var enumSerializeNode = new EnumDeserializeNode
        {
            Next = floatSerializeNode
        };

        // The default node goes last because it never delegates; the typed nodes each test a
        // distinct type, so their order among themselves does not change results.
        _dserialization = enumSerializeNode;
    }
    
    public T Deserialize<T>(string @object) where T : class
    {
        var type = typeof(T);
        // ContractValidation checks the attribute before any parsing starts.
        ContractValidation.Validate(() => type.HasCustomAttribute<WorldPaySerializableAttribute>(),
            "Deserialized type should have WorldPaySerializableAttribute");

        var matches = Regex.Matches(@object, PARAMETER_REGEXP);
        var values = new Dictionary<int, object>();
        
        foreach (Match item in matches)
        {
            var split = item.Value.Split(KEY_VALUE_SEPARATOR);
            // The pattern excludes '=' from values, so the split has exactly two parts; a repeated
            // key keeps its last value.
            values[int.Parse(split[KEY_INDEX])] = split[VALUE_INDEX];
        }

        var constructor = type.GetConstructor(
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes,
            null);

        ContractValidation.IsNotNull(constructor, "Deserialized type should have default constructor");

        var value = constructor.Invoke(Array.Empty<object>());

        var properties = type.GetProperties();
        foreach (var item in properties)
        {
            var parameterNumberAttribute = item.GetCustomAttribute<ParameterNumberAttribute>();
            // Keys without a property are ignored, and properties without a key keep their
            // constructor defaults.
            if (parameterNumberAttribute is null || !values.ContainsKey(parameterNumberAttribute.Order)) continue;
            var deserializedValue = values[parameterNumberAttribute.Order];
            item.SetValue(value, _dserialization.Deserialize(item, deserializedValue));
        }

        return (T)value;
    }
}
