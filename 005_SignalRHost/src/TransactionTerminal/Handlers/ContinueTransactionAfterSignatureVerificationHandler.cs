/*
 * Passes the signature verification decision to the transaction terminal. A valid signature lets
 * the current transaction proceed, and an invalid one aborts it. If the factory returns no
 * terminal, a DeviceNotAvailable DeviceException is thrown before any decision is sent.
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
    public sealed class ContinueTransactionAfterSignatureVerificationHandler : IContinueTransactionAfterSignatureVerificationHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ITransactionTerminalFactory _transactionTerminalFactory;

        public ContinueTransactionAfterSignatureVerificationHandler(ITransactionTerminalFactory transactionTerminalFactory)
        {
            _transactionTerminalFactory = transactionTerminalFactory;
        }

        public void Handle(ContinueTransactionAfterSignatureVerificationDto input)
        {
            var terminal = _transactionTerminalFactory.CreateTerminal();
            if (terminal == null)
            {
                Logger.Error("Transaction terminal is not connected.");
                throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.TransactionTerminal, ErrorCodeEnum.DeviceNotAvailable));
            }

            // Exactly one of the two terminal calls is made per request, chosen only by IsValid.
            if (input.IsValid)
            {
                terminal.ProceedTransactionAfterSignatureVerification();
            }
            else
            {
                terminal.AbortTransactionAfterSignatureVerification();
            }
        }
    }
}
