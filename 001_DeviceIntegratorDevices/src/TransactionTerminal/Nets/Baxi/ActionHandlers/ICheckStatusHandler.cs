/*
 * Returns a boolean status check and takes no arguments.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ActionHandlers
{
    public interface ICheckStatusHandler
    {
        bool Handle();
    }
}
