/*
 * Drives the UX301 through an IMonerisUxConnectionProvider. Initialize runs the base setup and
 * then the terminal's own initialization through ActionRepeater, where failure is signalled by an
 * exception. PerformTransaction sends the amount to the provider and wraps the reply in a
 * MonerisUxTransactionResult. CheckStatus needs both the base check and a live terminal
 * connection.
 */
using System;
using Quaratro.Common;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301
{
    [Dependency]
    public class MonerisUxTransactionExecutor : TransactionExecutor<IMonerisUxConnectionProvider>, IMonerisUxTransactionExecutor
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public MonerisUxTransactionExecutor(IMonerisUxConnectionProvider connectionProvider) : 
            base(connectionProvider)
        {
        }

        public override ITransactionResult PerformTransaction(TransactionDto transactionDto)
        {
            Logger.Info("Initializing transaction for amount {amount}", transactionDto.Amount);
            // The provider's response is wrapped as is; its status code is interpreted by
            // MonerisUxTransactionResult.
            return new MonerisUxTransactionResult(_connectionProvider.ExecuteTransaction(transactionDto.Amount));
        }

        public override bool CheckStatus()
        {
            // Short-circuits, so the terminal is not queried when the base check already fails.
            return base.CheckStatus() && _connectionProvider.IsTerminalConnected();
        }

        public override void Initialize(string address)
        {
            Logger.Info("Initializing moneris UX301 terminal...");
            base.Initialize(address);

            // The error code and message reach the log only through the exception thrown by
            // TerminalInitialize.
            ActionRepeater.RepeatOnError(TerminalInitialize, 3, 500);
        }

        private void TerminalInitialize()
        {
            var initializationResult = _connectionProvider.Initialize();

            if (initializationResult.IsSuccess)
            {
                Logger.Info("UX301 terminal initialized successfully");
                return;
            }

            // Throwing is how a failed result is reported to RepeatOnError.
            throw new Exception($"Failed to initialize device UX301. Error: {initializationResult.ErrorCode} - {initializationResult.ErrorMessage}");
        }
    }
}
