/*
 * Runs the terminal's daily settlement and returns whether it succeeded. A missing, unconfigured
 * or unreachable terminal returns false without any attempt. Settlement goes through
 * DailySettlementProvider first. If that throws NotSupportedException, a terminal that implements
 * IManualSettlementExecutor runs its manual settlement instead, and a terminal with neither is
 * treated as done and returns true. Any other exception is logged and rethrown.
 */
using System;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using SignalRHost.TransactionTerminal.Factories;

namespace SignalRHost.TransactionTerminal.Handlers
{
    [Dependency]
    public sealed class MakeTerminalDailySettlementHandler : IMakeTerminalDailySettlementHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ITransactionTerminalFactory _transactionTerminalFactory;
        
        public MakeTerminalDailySettlementHandler(ITransactionTerminalFactory transactionTerminalFactory)
        {
            _transactionTerminalFactory = transactionTerminalFactory;
        }

        public bool Handle()
        {
            var terminal = _transactionTerminalFactory.CreateTerminal();

            // First of all the terminal should be configured and operable.
            if (terminal == null || !terminal.IsConfigured)
            {
                // terminal may be null here, and the ?. keeps the log call itself from throwing in
                // that case.
                Logger.Debug("Terminal {0} is not configured for daily settlement transaction processing", terminal?.GetType().FullName);
                return false;
            }

            // Check whether it can process daily settlement transaction.
            if (!terminal.CheckTerminalStatus())
            {
                Logger.Debug("Terminal {0} is in invalid state for daily settlement transaction processing", terminal?.GetType().FullName);
                return false;
            }

            try
            {
                return terminal.DailySettlementProvider.ProcessTransaction();
            }
            catch (NotSupportedException ex)
            {
                // Try to check whether a terminal supports manual settlement.
                Logger.Debug(ex, "Daily settlement transaction processing is not supported, attempting to execute manual settlement");
                if (terminal is IManualSettlementExecutor manualSettlementTerminal)
                {
                    // The manual settlement's own boolean result becomes the handler's result.
                    return manualSettlementTerminal.ExecuteSettlement();
                }

                Logger.Info("Daily settlement not supported on terminal");
                // Returning true means a terminal with no settlement support at all does not
                // report a settlement failure.
                return true;
            }
            catch (Exception ex)
            {
                // Log any exceptions and pass them on to SignalR.
                Logger.Error(ex, "Exception occurred on daily settlement transaction processing");
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }
    }
}
