/*
 * Executor variant that returns terminal information as an outcome, raises EndDayReportPrepared,
 * and takes a flag for printing customer confirmation.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Outcomes;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Straal
{
    public interface IStraalTransactionExecutor : ITransactionExecutor
    {
        TerminalInformationOutcome GetTerminalInformation();

        event EventHandler<EndDayReportPreparedEventArgs> EndDayReportPrepared;

        void PrintCustomerConfirmation(bool print);
    }
}
