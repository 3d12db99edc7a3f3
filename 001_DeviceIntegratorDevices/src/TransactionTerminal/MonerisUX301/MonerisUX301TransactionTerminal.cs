/*
 * Registers the Moneris UX301 as a transaction terminal that runs payments through
 * MonerisUxTransactionExecutor and settles days with VirtualDailySettlementProvider.
 */
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301
{
    /// <summary>
    /// The attribute supplies the device kind, internal name, display name and the two settings
    /// interfaces the device needs.
    /// </summary>
    [Device(
        Quaratro.Common.Devices.DeviceKind.TransactionTerminal,
        nameof(MonerisUX301TransactionTerminal),
        "Moneris UX301 Direct Connect",
        settings: new[] { typeof(IBaseTransactionTerminalSettings), typeof(IMonerisUxSettings) })]
    public class MonerisUX301TransactionTerminal : TransactionTerminal<MonerisUxTransactionExecutor, VirtualDailySettlementProvider>
    {
        public MonerisUX301TransactionTerminal(IBaseTransactionTerminalSettings terminalSettings,
            MonerisUxTransactionExecutor transactionExecutor)
            : base(terminalSettings, transactionExecutor)
        {
        }
    }
}
