/*
 * Reports which refund types the transaction terminal supports. A terminal that implements
 * IRefundable supplies its own SupportedRefunds. Any other terminal gets a response built from two
 * false flags. A missing terminal throws a DeviceNotAvailable DeviceException.
 */
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using SignalRHost.Dto;
using SignalRHost.TransactionTerminal.Factories;

namespace SignalRHost.TransactionTerminal.Handlers
{
    [Dependency]
    public sealed class GetSupportedRefundTypeHandler : IGetSupportedRefundTypeHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ITransactionTerminalFactory _transactionTerminalFactory;

        public GetSupportedRefundTypeHandler(ITransactionTerminalFactory transactionTerminalFactory)
        {
            _transactionTerminalFactory = transactionTerminalFactory;
        }

        public TransactionTerminalSupportedRefundResponse Handle()
        {
            var terminal = _transactionTerminalFactory.CreateTerminal();
            if (terminal == null)
            {
                Logger.Error("Transaction terminal is not connected.");
                throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.TransactionTerminal, ErrorCodeEnum.DeviceNotAvailable));
            }

            // The pattern match both tests for refund support and gives a typed reference, so no
            // separate cast is needed.
            if (terminal is IRefundable refundableTerminal)
            {
                return new TransactionTerminalSupportedRefundResponse(refundableTerminal.SupportedRefunds);
            }

            // A terminal without refund support is answered with both flags false rather than with
            // an error.
            return new TransactionTerminalSupportedRefundResponse(false, false);
        }
    }
}
