/*
 * Adds a way to obtain the SelfSettleDto that Settle accepts.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public interface ISelfSettlementProvider : ISelfSettlement
    {
        SelfSettleDto GetSettleDto();
    }
}
