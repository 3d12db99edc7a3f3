/*
 * Tags a request or response class with the one-character command code that the deserializers
 * match on.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public sealed class PCEftposMessageAttribute : Attribute
{
    public char Code { get; }

    public PCEftposMessageAttribute(char code)
    {
        Code = code;
    }
}
