/*
 * Settles using a SelfSettleDto and reports the outcome as a bool.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public interface ISelfSettlement
    {
        bool Settle(SelfSettleDto settleDto);
    }
}
