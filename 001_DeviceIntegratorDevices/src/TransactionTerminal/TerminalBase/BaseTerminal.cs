/*
 * Abstract base for transaction terminals. Subclasses supply connection, status, transaction and
 * disposal logic. The base raises TerminalStatusChanged through OnTransactionStatusChanged, and by
 * default it does not support cancellation. The settings passed to the constructor are not stored.
 */
using NLog;
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.TerminalBase
{
    public abstract class BaseTerminal : ITransactionTerminal
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public abstract string Address { get; }
        public event EventHandler<TerminalStatusEventArgs> TerminalStatusChanged;
        /// <summary>
        /// false by default, which matches the empty CancelTransaction below; a subclass that
        /// overrides one is expected to override both.
        /// </summary>
        public virtual bool CanCancelTransaction => false;

        protected BaseTerminal(IBaseTerminalSettings settings)
        {
        }

        [Obsolete("No longer will be used due to IManualSettlementExecutor")]
        public IDailySettlementProvider DailySettlementProvider => throw new NotSupportedException();

        protected void OnTransactionStatusChanged(object sender, TerminalStatusEventArgs terminalStatusEventArgs)
        {
            // The null-conditional invoke makes this a no-op when nothing is subscribed.
            TerminalStatusChanged?.Invoke(sender, terminalStatusEventArgs);
        }

        public virtual void CancelTransaction()
        {
        }

        public abstract bool CheckTerminalStatus();
        public abstract bool IsConfigured { get; }
        public abstract ITransactionResult ExecuteTransaction(TransactionDto dto);
        public abstract void Dispose();
        public abstract bool Initialize();
    }
}
