/*
 * Cancels a terminal transaction when the terminal allows it. Each call obtains a terminal from
 * the factory afresh, and a missing terminal raises a DeviceNotConnected DeviceException instead
 * of returning, so both the capability check and the cancel fail the same way when nothing is
 * connected.
 */
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using SignalRHost.TransactionTerminal.Factories;

namespace SignalRHost.TransactionTerminal.Handlers
{
    [Dependency] 
    public sealed class CancelTransactionHandler : ICancelTransactionHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ITransactionTerminalFactory _transactionTerminalFactory;

        public CancelTransactionHandler(ITransactionTerminalFactory transactionTerminalFactory)
        {
            _transactionTerminalFactory = transactionTerminalFactory;
        }

        /// <summary>
        /// Reports the terminal's own flag; throws rather than returning false when no terminal is
        /// connected.
        /// </summary>
        public bool IsCancellationSupported()
        {
            return GetTransactionTerminal().CanCancelTransaction;
        }

        public void Handle()
        {
            ITransactionTerminal transactionTerminal = GetTransactionTerminal();

            // An unsupported cancel is skipped silently, so callers see success; call
            // IsCancellationSupported first to tell the two cases apart.
            if (transactionTerminal.CanCancelTransaction)
            {
                transactionTerminal.CancelTransaction();
            }
        }

        private ITransactionTerminal GetTransactionTerminal()
        {
            // A null result from the factory means no connected terminal, which is reported with
            // the DeviceNotConnected code.
            ITransactionTerminal transactionTerminal = _transactionTerminalFactory.CreateTerminal();
            if (transactionTerminal == null)
            {
                Logger.Error("Transaction terminal is not connected.");
                throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.TransactionTerminal, ErrorCodeEnum.DeviceNotConnected));
            }
            return transactionTerminal;
        }
    }
}
