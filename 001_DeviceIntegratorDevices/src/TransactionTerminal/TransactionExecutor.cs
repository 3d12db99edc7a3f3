/*
 * Base for executors that run transactions over a connection provider. Initialize passes the
 * address to the provider and then subscribes to its connection events. Dispose unsubscribes
 * before disposing the provider. Both connection events end in the OnConnectionStateChanged hook,
 * which does nothing unless a subclass overrides it, and subclasses raise TerminalStatusChanged
 * through OnTerminalStatusChanged.
 */
using System;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public abstract class TransactionExecutor<TConnectionProvider> : ITransactionExecutor
        where TConnectionProvider : IConnectionProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        protected readonly TConnectionProvider _connectionProvider;

        protected TransactionExecutor(TConnectionProvider connectionProvider)
        {
            _connectionProvider = connectionProvider;
        }

        /// <summary>
        /// Configured means only that the provider holds a non-blank address; the terminal is not
        /// contacted.
        /// </summary>
        public bool IsConfigured => !string.IsNullOrWhiteSpace(_connectionProvider.Address);
        public event EventHandler<TerminalStatusEventArgs> TerminalStatusChanged;

        protected string ExecutorImplementationName => GetType().Name;
        public abstract ITransactionResult PerformTransaction(TransactionDto transactionDto);

        /// <summary>
        /// Checks the same condition as IsConfigured and logs when the address is missing.
        /// Subclasses can override it to query the terminal.
        /// </summary>
        public virtual bool CheckStatus()
        {
            if (!string.IsNullOrWhiteSpace(_connectionProvider.Address))
            {
                return true;
            }
            Logger.Debug("{0}.CheckStatus:: The terminal's IP address has not been set.", ExecutorImplementationName);
            return false;
        }

        protected void OnTerminalStatusChanged(TerminalStatusEventArgs args)
        {
            TerminalStatusChanged?.Invoke(this, args);
        }

        public virtual void Initialize(string address)
        {
            _connectionProvider.Initialize(address);
            _connectionProvider.ConnectionLost += ConnectionProvider_ConnectionLost;
            _connectionProvider.ConnectionEstablished += ConnectionProvider_ConnectionEstablished;
        }

        public virtual void Dispose()
        {
            _connectionProvider.ConnectionEstablished -= ConnectionProvider_ConnectionEstablished;
            _connectionProvider.ConnectionLost -= ConnectionProvider_ConnectionLost;
            _connectionProvider.Dispose();
        }

        private void ConnectionProvider_ConnectionEstablished()
        {
            OnConnectionStateChanged();
        }

        private void ConnectionProvider_ConnectionLost()
        {
            OnConnectionStateChanged();
        }

        /// <summary>
        /// Called for both established and lost connections, so an override must read the
        /// provider's state to tell them apart.
        /// </summary>
        protected virtual void OnConnectionStateChanged()
        {
        }
    }
}
