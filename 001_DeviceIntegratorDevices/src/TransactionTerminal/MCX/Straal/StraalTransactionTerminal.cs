/*
 * Registers the TCP/IP payment terminal as a device, configured by the base terminal settings, and
 * adds a pass-through to the executor for choosing whether to print the customer confirmation.
 */
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using Quaratro.Common.Devices;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Straal;

[Device(DeviceKind.TransactionTerminal, "StraalTransactionTerminal",
    "Straal TCP/IP transaction terminal", typeof(IBaseTransactionTerminalSettings))]
public sealed class StraalTransactionTerminal : TransactionTerminal<IStraalTransactionExecutor,
    VirtualDailySettlementProvider>
{
    public StraalTransactionTerminal(IBaseTransactionTerminalSettings terminalSettings,
        IStraalTransactionExecutor transactionExecutor) : base(terminalSettings,
        transactionExecutor)
    {
    }
        
    /// <summary>
    /// True leads to an OK reply and false to a Stop reply, both sent by the executor.
    /// </summary>
    public void PrintCustomerConfirmation(bool print)
    {
        TransactionExecutor.PrintCustomerConfirmation(print);
    }
}
