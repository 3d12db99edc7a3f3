/*
 * Base for terminals that receive status for each transaction. Subclasses implement SetStatus and
 * raise the protected TransactionStatusChanged event through InvokeEvent, which is separate from
 * the inherited TerminalStatusChanged.
 */
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.TerminalBase
{
    public abstract class TerminalWithTransactionStatus : BaseTerminal
    {
        protected TerminalWithTransactionStatus(IBaseTerminalSettings settings) : base(settings)
        {
        }
        
        protected event EventHandler<TerminalStatusEventArgs> TransactionStatusChanged;

        protected void InvokeEvent(object sender, TerminalStatusEventArgs args)
        {
            // Nothing happens when no handler is attached.
            TransactionStatusChanged?.Invoke(sender, args);
        }
        
        public abstract void SetStatus(string transactionId, bool isValid);
    }
}
