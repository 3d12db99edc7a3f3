/*
 * Event data carrying terminal information, a list of transaction results and a batch summary. All
 * three are set once in the constructor and are read-only to subscribers. The list is stored as
 * passed, so later changes by its owner show through.
 */
using System;
using System.Collections.Generic;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages.Responses.Outcomes;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Straal
{
    public sealed class EndDayReportPreparedEventArgs : EventArgs
    {
        public TerminalInformationOutcome TerminalInfo { get; private set; }
        
        public List<StraalTransactionResult> TransactionsList { get; private set; }
        
        public BatchOutcome BatchSummary { get; private set; }

        public EndDayReportPreparedEventArgs(TerminalInformationOutcome terminalInfo, List<StraalTransactionResult> transactionsList, BatchOutcome batchSummary)
        {
            TerminalInfo = terminalInfo;
            TransactionsList = transactionsList;
            BatchSummary = batchSummary;
        }
    }
}
