/*
 * Attaches a single integer offset to a property; at most one per property, and overriding
 * properties do not inherit it.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
public class LengthOffsetAttribute : Attribute
{
    public int Offset { get; }

    public LengthOffsetAttribute(int offset)
    {
        Offset = offset;
    }
}
