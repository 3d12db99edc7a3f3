/*
 * Transaction executor that also returns terminal information and raises EndDayReportPrepared,
 * like the connection provider.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Mcx
{
    public interface IMcxTransactionExecutor : ITransactionExecutor
    {
        TerminalInformation GetTerminalInformation();

        event EventHandler<EndDayReportPreparedEventArgs> EndDayReportPrepared;
    }
}
