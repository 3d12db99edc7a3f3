/*
 * Picks how a tag's length is calculated: minimum, maximum or dynamic.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Enums.Factories
{
    public enum RangeOption
    {
        Min = 0,
        Max = 1,
        Dynamic = 2
    }
}
