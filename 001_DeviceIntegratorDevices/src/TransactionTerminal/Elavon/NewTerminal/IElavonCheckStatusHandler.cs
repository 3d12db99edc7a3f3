/*
 * Handle performs a status check and returns its result as a bool.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewTerminal
{
    public interface IElavonCheckStatusHandler
    {
        bool Handle();
    }
}
