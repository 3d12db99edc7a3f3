/*
 * Carries one end-of-day report as an event payload: terminal information, the batch transaction
 * list and the batch summary. Only the constructor sets them.
 */
using System;
using System.Collections.Generic;

using DeviceIntegrator.Devices.TransactionTerminal.MCX.Command;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Dto;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Mcx
{
    public class EndDayReportPreparedEventArgs : EventArgs
    {
        public TerminalInformation TerminalInfo { get; private set; }
        /// <summary>
        /// The list is stored as passed, not copied, so later changes made by its owner show
        /// through here.
        /// </summary>
        public List<TransactionResultDto> TransactionsList { get; private set; }
        public BatchResult BatchSummary { get; private set; }

        public EndDayReportPreparedEventArgs(TerminalInformation terminalInfo, List<TransactionResultDto> transactionsList, BatchResult batchSummary)
        {
            TerminalInfo = terminalInfo;
            TransactionsList = transactionsList;
            BatchSummary = batchSummary;
        }
    }
}
