/*
 * Worldpay serializer and deserializer contracts, plus per-property nodes that link through Next
 * into chains.
 */
using System.Reflection;

namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;

public interface IWorldPayDeserializer
{
    T Deserialize<T>(string @object) where T : class;
}

public interface IWorldPaySerializer
{
    string Serialize<T>(T @object)
        where T : class;
}

public interface ISerializationNode
{
    ISerializationNode? Next { get; set; }
    /// <summary>
    /// Each serializing node receives the property, its ParameterNumberAttribute and the object
    /// that owns the property.
    /// </summary>
    string Serialize(PropertyInfo propertyInfo, ParameterNumberAttribute attribute, object @object);
}

public interface IDserializationNode
{
    IDserializationNode? Next { get; set; }
    /// <summary>
    /// Each deserializing node receives the property and a raw value, and returns an object.
    /// </summary>
    object Deserialize(PropertyInfo propertyInfo, object value);
}
