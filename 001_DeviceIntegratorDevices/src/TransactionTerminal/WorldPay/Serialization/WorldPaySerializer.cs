/*
 * Turns a WorldPaySerializable object into text, one key=value line per ParameterNumber property.
 * Each property runs through a chain of enum, float and decimal nodes that ends in a default
 * writer. Lines follow the order that GetProperties returns, not the key numbers.
 */
using System.Globalization;
using System.Reflection;
using System.Text;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Validation;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;

[Dependency]
public sealed class WorldPaySerializer : IWorldPaySerializer
{
    private readonly ISerializationNode _serialization;

    public WorldPaySerializer()
    {
        //instantiate en chain to serialize data properties
        var defaultSerializeNode = new DefaultSerializeNode();
            
        // Uses the same fixed '.' separator as the deserializer, so values round-trip regardless
        // of the machine's culture.
        var numberFormat = new NumberFormatInfo
        {
            CurrencyDecimalSeparator = ".",
            CurrencyGroupSeparator = string.Empty,
            NumberDecimalSeparator = ".",
            NumberGroupSeparator = string.Empty,
        };

        var decimalSerializeNode = new DecimalSerializeNode(numberFormat)
        {
            Next = defaultSerializeNode
        };

        var floatSerializeNode = new FloatSerializeNode(numberFormat)
        {
            Next = decimalSerializeNode
        };

        var enumSerializeNode = new EnumSerializeNode
        {
            Next = floatSerializeNode
        };

        _serialization = enumSerializeNode;
    }
        
    public string Serialize<T>(T @object) where T : class
    {
        // Uses the runtime type, so @object must be non-null.
        var type = @object.GetType();
        ContractValidation.Validate(() => type.HasCustomAttribute<WorldPaySerializableAttribute>(),
            "Serialized type should have WorldPaySerializableAttribute");

        var properties = type.GetProperties();
        var builder = new StringBuilder();

        foreach (var property in properties)
        {
            var parameterNumberAttribute = property.GetCustomAttribute<ParameterNumberAttribute>();
            // Properties without a key are left out of the output.
            if (parameterNumberAttribute is null) continue;
            // AppendLine ends each pair with Environment.NewLine, the last pair included; a
            // CheckStatusResponse gives lines such as "3=n" and "99=0".
            builder.AppendLine(_serialization.Serialize(property, parameterNumberAttribute, @object));
        }

        return builder.ToString();
    }
}
