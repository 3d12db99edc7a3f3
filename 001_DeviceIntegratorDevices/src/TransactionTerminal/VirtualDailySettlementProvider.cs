/*
 * Settlement provider that does no work and always reports success.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public class VirtualDailySettlementProvider : IDailySettlementProvider
    {
        public VirtualDailySettlementProvider()
        {
        }

        /// <summary>
        /// Matches the one-argument Activator.CreateInstance call in TransactionTerminal. The
        /// terminal argument is ignored.
        /// </summary>
        public VirtualDailySettlementProvider(ITransactionTerminal provider)
        {
        }

        public bool ProcessTransaction()
        {
            return true;
        }
    }
}
