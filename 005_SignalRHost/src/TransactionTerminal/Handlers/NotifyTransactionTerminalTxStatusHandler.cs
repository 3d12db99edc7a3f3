/*
 * Passes a transaction's validity status to the terminal through SetStatus. Any terminal status
 * changes raised meanwhile are relayed through this handler's TerminalStatusChanged event. Nothing
 * happens when the terminal is absent, unconfigured, or reports no connection. The terminal must
 * be a TerminalWithTransactionStatus for the cast to succeed. The event handler is attached just
 * before SetStatus and detached right after.
 */
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using SignalRHost.TransactionTerminal.Factories;
using System;
using SignalRHost.Dto;

namespace SignalRHost.TransactionTerminal.Handlers
{
    [Dependency]
    public class NotifyTransactionTerminalTxStatusHandler : INotifyTransactionTerminalTxStatusHandler
    {
        private readonly ITransactionTerminalFactory _transactionTerminalFactory;

        public event EventHandler<TerminalStatusEventArgs> TerminalStatusChanged;

        public NotifyTransactionTerminalTxStatusHandler(ITransactionTerminalFactory transactionTerminalFactory)
        {
            _transactionTerminalFactory = transactionTerminalFactory;
        }

        public void Handle(TransactionTerminalTxStatusDto dto)
        {
            var terminal = _transactionTerminalFactory.CreateTerminal();
            if (terminal == null || !terminal.IsConfigured || !terminal.CheckTerminalStatus())
            {
                return;
            }

            // Handling terminal's statuses.
            var preSettlementTerminal = (TerminalWithTransactionStatus)terminal;
            preSettlementTerminal.TerminalStatusChanged += TransactionTerminalStatusChanged;

            // Sends the transaction id and its IsValid flag in a single call.
            preSettlementTerminal.SetStatus(dto.TransactionId, dto.IsValid);

            terminal.TerminalStatusChanged -= TransactionTerminalStatusChanged;
        }

        /// <summary>
        /// Re-raises the terminal's event with the same sender and arguments. With no subscribers,
        /// the ?. skips the call.
        /// </summary>
        private void TransactionTerminalStatusChanged(object sender, TerminalStatusEventArgs e)
        {
            TerminalStatusChanged?.Invoke(sender, e);
        }
    }
}
