/*
 * Adapts the MCX connection provider to the shared transaction executor. Status checks, purchases
 * and terminal information are delegated to the provider, and the provider's end-of-day report
 * event is re-raised with the executor as sender.
 */
using System;

using DeviceIntegrator.Devices.TransactionTerminal.MCX.Command;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Mcx
{
    [Dependency]
    public class McxTransactionExecutor : TransactionExecutor<IMcxConnectionProvider>, IMcxTransactionExecutor
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public event EventHandler<EndDayReportPreparedEventArgs> EndDayReportPrepared;

        public McxTransactionExecutor(IMcxConnectionProvider connectionProvider) : base(connectionProvider)
        {
        }

        /// <summary>
        /// Passes only when the base check succeeds and the terminal then reports Idle, so a busy
        /// terminal makes the check fail.
        /// </summary>
        public override bool CheckStatus()
        {
            Logger.Debug("{0}::CheckStatus: Próba połączenia z terminalem na adres: {1}", ExecutorImplementationName, _connectionProvider.Address);

            if (!base.CheckStatus())
                return false;

            var status = this._connectionProvider.GetStatus();
            Logger.Debug("{0}::CheckStatus: Połączenie z terminalem, status: {1}", ExecutorImplementationName, status);

            return status == TransactionStatus.Idle;
        }

        public override void Initialize(string address)
        {
            base.Initialize(address);
            // Reports are forwarded only after Initialize. Each further call adds another
            // subscription, and a report would then be forwarded once per call.
            _connectionProvider.EndDayReportPrepared += McxEndDayReportPrepared;
        }

        public override void Dispose()
        {
            // Removes the subscription made in Initialize before the base class is disposed.
            _connectionProvider.EndDayReportPrepared -= McxEndDayReportPrepared;
            base.Dispose();
        }

        public TerminalInformation GetTerminalInformation()
        {
            return _connectionProvider.GetTerminalInformation();
        }

        public override ITransactionResult PerformTransaction(TransactionDto transactionDto)
        {
            // OnTerminalStatusChanged from the base class serves as the provider's status callback
            // for the whole purchase.
            return _connectionProvider.MakeTransaction(transactionDto.Amount, OnTerminalStatusChanged);
        }

        private void McxEndDayReportPrepared(object sender, EndDayReportPreparedEventArgs e)
        {
            EndDayReportPrepared?.Invoke(this, e);
        }
    }
}
