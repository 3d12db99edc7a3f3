/*
 * Runs a pre-settlement on the transaction terminal and forwards the terminal's status changes
 * during it through this handler's own TerminalStatusChanged event. An absent, unconfigured or
 * disconnected terminal returns false without running it. The handler subscribes to the terminal
 * event just before ExecutePreSettlement and unsubscribes right after, so statuses are relayed
 * only while that call runs.
 */
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using SignalRHost.TransactionTerminal.Factories;
using System;

namespace SignalRHost.TransactionTerminal.Handlers
{
    [Dependency]
    public sealed class MakeTerminalPreSettlementHandler : IMakeTerminalPreSettlementHandler
    {
        private readonly ITransactionTerminalFactory _transactionTerminalFactory;

        public MakeTerminalPreSettlementHandler(ITransactionTerminalFactory transactionTerminalFactory)
        {
            _transactionTerminalFactory = transactionTerminalFactory;
        }

        public event EventHandler<TerminalStatusEventArgs> TerminalStatusChanged;

        public bool Handle() 
        {
            var terminal = _transactionTerminalFactory.CreateTerminal();
            if (terminal == null || !terminal.IsConfigured || !terminal.CheckTerminalStatus())
            {
                return false;
            }

            // Handling terminal's statuses on pre-settlement transaction execution as well.
            var preSettlementTerminal = (IPreSettelementExecutor)terminal;
            preSettlementTerminal.TerminalStatusChanged += TransactionTerminalStatusChanged;

            // The boolean from ExecutePreSettlement is returned unchanged.
            var result = preSettlementTerminal.ExecutePreSettlement();

            terminal.TerminalStatusChanged -= TransactionTerminalStatusChanged;
            return result;
        }

        /// <summary>
        /// Re-raises the event with the terminal as sender. With no subscribers, the ?. skips the
        /// call.
        /// </summary>
        private void TransactionTerminalStatusChanged(object sender, TerminalStatusEventArgs e)
        {
            TerminalStatusChanged?.Invoke(sender, e);
        }
    }
}
