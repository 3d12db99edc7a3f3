/*
 * Priority choices numbered 1 to 3, with None last rather than at zero.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    public enum IFRPriority
    {
        Domestic = 1,
        International = 2,
        None = 3,
    }
}
