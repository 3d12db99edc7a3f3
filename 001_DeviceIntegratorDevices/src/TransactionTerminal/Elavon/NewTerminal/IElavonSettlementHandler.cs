/*
 * Handle performs a settlement and returns its result as a bool.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewTerminal
{
    public interface IElavonSettlementHandler
    {
        bool Handle();
    }
}
