/*
 * Gives a response property its position in the decode order and its width in characters.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
public class SerializeFieldAttribute : Attribute
{
    public int Order { get; }
    /// <summary>
    /// Besides a positive width, this may hold ResponseBase's sentinels -1 or -2.
    /// </summary>
    public virtual int Length { get; }

    public SerializeFieldAttribute(int order, int length)
    {
        Order = order;
        Length = length;
    }
}
