/*
 * Reports whether the transaction terminal is configured and reachable, as a TerminalState. A
 * missing or unconfigured terminal yields inactive and unconfigured. The virtual terminal is
 * reported as active but unconfigured, without a status check. A real configured terminal must
 * answer CheckTerminalStatus with true; otherwise a DeviceNotAvailable DeviceException is thrown
 * instead of a state being returned.
 */
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using SignalRHost.TransactionTerminal.Factories;

namespace SignalRHost.TransactionTerminal.Handlers
{
    [Dependency]
    public sealed class CheckTerminalHandler : ICheckTerminalHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ITransactionTerminalFactory _transactionTerminalFactory;
        private readonly ITerminalPaymentService _paymentService;

        public CheckTerminalHandler(ITransactionTerminalFactory transactionTerminalFactory, ITerminalPaymentService paymentService)
        {
            _transactionTerminalFactory = transactionTerminalFactory;
            _paymentService = paymentService;
        }

        public TerminalState Handle(string input)
        {
            var terminal = _transactionTerminalFactory.CreateTerminal();
            // The == true comparison sends both a null terminal and IsConfigured false to the
            // not-configured result at the end.
            if (terminal?.IsConfigured == true)
            {
                // The virtual terminal is always reported as active but not configured.
                if (terminal.GetType() == typeof(VirtualTransactionTerminal))
                {
                    return new TerminalState
                    {
                        IsActive = true,
                        IsConfigured = false
                    };
                }

                // Only a configured, non-virtual terminal is asked for its live connection status.
                var status = terminal.CheckTerminalStatus();
                Logger.Debug("Terminal's state => {0}", status ? "CONNECTED" : "DISCONNECTED");

                // Setting the IsActive state.
                if (status) return new TerminalState
                {
                    IsActive = true,
                    IsConfigured = true
                };

                Logger.Error("Transaction terminal is not connected.");
                // A configured but disconnected terminal is treated as an error, not as a state.
                // Callers get this exception rather than an IsActive false result.
                throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.TransactionTerminal, ErrorCodeEnum.DeviceNotAvailable));
            }


            // By default, nothing on settings.
            Logger.Debug("Terminal's state => NOT CONFIGURED");
            return new TerminalState
            {
                IsActive = false,
                IsConfigured = false
            };
        }
    }
}
