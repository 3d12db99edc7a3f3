/*
 * Tells the transaction terminal whether to print the customer confirmation, based on the
 * ShouldPrint flag of the request. If the factory returns no terminal, a DeviceNotAvailable
 * DeviceException is thrown and neither terminal call is made.
 */
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;
using SignalRHost.TransactionTerminal.Factories;

namespace SignalRHost.TransactionTerminal.Handlers
{
    [Dependency]
    public sealed class ContinueWithCustomerConfirmationHandler : IContinueWithCustomerConfirmationHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ITransactionTerminalFactory _transactionTerminalFactory;

        public ContinueWithCustomerConfirmationHandler(ITransactionTerminalFactory transactionTerminalFactory)
        {
            _transactionTerminalFactory = transactionTerminalFactory;
        }

        public void Handle(ContinueWithCustomerConfirmationDto input)
        {
            var terminal = _transactionTerminalFactory.CreateTerminal();
            if (terminal == null)
            {
                Logger.Error("Transaction terminal is not connected.");
                throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.TransactionTerminal, ErrorCodeEnum.DeviceNotAvailable));
            }

            // The terminal always gets an explicit answer: a false flag calls
            // DoNotPrintCustomerConfirmation rather than doing nothing.
            if (input.ShouldPrint)
            {
                terminal.PrintCustomerConfirmation();
            }
            else
            {
                terminal.DoNotPrintCustomerConfirmation();
            }
        }
    }
}
