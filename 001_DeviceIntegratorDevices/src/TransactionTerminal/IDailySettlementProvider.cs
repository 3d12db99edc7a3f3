/*
 * Declares one parameterless operation that reports its outcome as a bool.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public interface IDailySettlementProvider
    {
        bool ProcessTransaction();
    }
}
