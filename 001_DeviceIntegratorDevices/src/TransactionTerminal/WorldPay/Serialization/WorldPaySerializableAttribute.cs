/*
 * Marks the classes that both the serializer and the deserializer accept.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;

[AttributeUsage(AttributeTargets.Class)]
public sealed class WorldPaySerializableAttribute : Attribute;
