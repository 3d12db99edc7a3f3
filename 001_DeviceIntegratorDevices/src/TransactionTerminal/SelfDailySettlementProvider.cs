/*
 * Runs a daily settlement by asking the injected self-settlement provider for its settle DTO and
 * passing it straight back to Settle, returning Settle's result.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public class SelfDailySettlementProvider : IDailySettlementProvider
    {
        private readonly ISelfSettlementProvider _selfSettlement;

        public SelfDailySettlementProvider(ISelfSettlementProvider selfSettlement)
        {
            _selfSettlement = selfSettlement;
        }

        public bool ProcessTransaction()
        {
            return _selfSettlement.Settle(_selfSettlement.GetSettleDto());
        }
    }
}
