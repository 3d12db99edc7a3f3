/*
 * Marks a stored payment operation in the local database as proceeded, using the given
 * ConfirmPaymentDto, and then reports true.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using SignalRHost.Base;

namespace SignalRHost.TransactionTerminal.Handlers
{
    [Dependency]
    public sealed class ConfirmPaymentHandler : IContfirmPaymentHandler
    {
        private readonly ITransactionLocalDbService _transactionLocalDbService;

        public ConfirmPaymentHandler(ITransactionLocalDbService transactionLocalDbService)
        {
            _transactionLocalDbService = transactionLocalDbService;
        }

        public bool Handle(ConfirmPaymentDto input)
        {
            _transactionLocalDbService.MarkOperationAsProceed(input);
            // True comes back whenever MarkOperationAsProceed returns without throwing. An
            // exception from the local database service reaches the caller instead.
            return true;
        }
    }
}
