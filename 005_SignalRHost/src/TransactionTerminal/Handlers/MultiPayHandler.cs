/*
 * Pays several transactions with one card payment. Handle first runs the fiscalization status
 * check, then sums the amount of each transaction id as reported by the payment service. It passes
 * the total and all ids to ICardPaymentProcessor, which executes the terminal payment and notifies
 * each id. While that runs, the terminal's status changes are relayed through this handler's
 * TerminalStatusChanged event. The subscription is removed in finally, so it is dropped even when
 * the payment throws.
 */
using System;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using SignalRHost.Dto;
using SignalRHost.ReceiptPrinter.Handlers;
using SignalRHost.TransactionTerminal.Factories;
using System.Linq;

namespace SignalRHost.TransactionTerminal.Handlers
{
    [Dependency]
    public sealed class MultiPayHandler : IMultiPayHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ITerminalPaymentService _paymentService;
        private readonly ITransactionTerminalFactory _transactionTerminalFactory;
        private readonly IFiscalizationControlCheckStatusHandler _fiscalizationControlCheckStatusHandler;
        private readonly ICardPaymentProcessor _cardPaymentProcessor;

        public event EventHandler<TerminalStatusEventArgs> TerminalStatusChanged;

        public MultiPayHandler(ITerminalPaymentService paymentService, ITransactionTerminalFactory transactionTerminalFactory, IFiscalizationControlCheckStatusHandler fiscalizationControlCheckStatusHandler, ICardPaymentProcessor cardPaymentProcessor)
        {
            _paymentService = paymentService;
            _transactionTerminalFactory = transactionTerminalFactory;
            _fiscalizationControlCheckStatusHandler = fiscalizationControlCheckStatusHandler;
            _cardPaymentProcessor = cardPaymentProcessor;
        }

        public CardPaymentResponse Handle(MultiCardPaymentDto input)
        {
            // Called before any amount lookup or terminal access, so anything it throws stops the
            // payment before the terminal is touched.
            _fiscalizationControlCheckStatusHandler.Handle();

            // Amounts are fetched one id at a time and added. For example, ids worth 12.50 and
            // 7.50 give a 20.00 payment. An empty id list sums to 0, which the processor handles
            // as an authorised empty payment with no ids to notify.
            var totalSum = input.TransactionIds.Select(x => _paymentService.GetTransactionAmount(x)).Sum();

            // The terminal here is used to check that one exists and to hook its status event. The
            // processor calls the factory again for the terminal it pays on.
            var terminal = _transactionTerminalFactory.CreateTerminal();
            if (terminal == null)
            {
                Logger.Error("Transaction terminal is not connected.");
                throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.TransactionTerminal, ErrorCodeEnum.DeviceNotAvailable));
            }

            // Handling terminal's statuses.
            terminal.TerminalStatusChanged += TransactionTerminalStatusChanged;
            try
            {
                return ProcessCardPayment(
                    new MultiCardPaymentDtoEx
                    {
                        Amount = totalSum,
                        TransactionIds = input.TransactionIds,
                        PaymentDescription = input.PaymentDescription,
                        UserNumber = input.UserNumber
                    });
            }
            finally
            {
                // Runs whether the payment returns or throws, so this handler never stays attached
                // to the terminal's event.
                terminal.TerminalStatusChanged -= TransactionTerminalStatusChanged;
            }
        }

        private void TransactionTerminalStatusChanged(object sender, TerminalStatusEventArgs e)
        {
            TerminalStatusChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// TokenizeCreditCard is left at its default here, while the single payment path sets it
        /// from the request.
        /// </summary>
        private CardPaymentResponse ProcessCardPayment(MultiCardPaymentDtoEx cardPaymentDto)
        {
            var paymentRequest = new ProcessCardPaymentRequest(
                cardPaymentDto.PaymentDescription,
                cardPaymentDto.UserNumber,
                cardPaymentDto.Amount,
                cardPaymentDto.TransactionIds);

            return _cardPaymentProcessor.Handle(paymentRequest);
        }
    }
}
