/*
 * Marks a property with the numeric key that identifies it in the message text.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.WorldPay.Serialization;

[AttributeUsage(AttributeTargets.Property)]
public sealed class ParameterNumberAttribute : Attribute
{
    public int Order { get; }

    public ParameterNumberAttribute(int order)
    {
        Order = order;
    }
}
