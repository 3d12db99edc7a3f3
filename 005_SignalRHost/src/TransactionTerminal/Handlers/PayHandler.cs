/*
 * Pays one transaction by card. Handle runs the fiscalization status check, looks up the
 * transaction amount from the payment service, and confirms that a terminal exists. It then builds
 * a single-id ProcessCardPaymentRequest for ICardPaymentProcessor, which runs the terminal payment
 * and notifies the payment service. Terminal status changes during the payment are re-raised
 * through this handler's TerminalStatusChanged event. The subscription is removed in finally,
 * whether the payment returns or throws.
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
using System.Collections.Generic;

namespace SignalRHost.TransactionTerminal.Handlers
{
    [Dependency]
    public sealed class PayHandler : IPayHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ITerminalPaymentService _paymentService;
        private readonly ITransactionTerminalFactory _transactionTerminalFactory;
        private readonly IFiscalizationControlCheckStatusHandler _fiscalizationControlCheckStatusHandler;
        private readonly ICardPaymentProcessor _cardPaymentProcessor;

        public event EventHandler<TerminalStatusEventArgs> TerminalStatusChanged;

        public PayHandler(
            ITerminalPaymentService paymentService, 
            ITransactionTerminalFactory transactionTerminalFactory, 
            IFiscalizationControlCheckStatusHandler fiscalizationControlCheckStatusHandler, 
            ICardPaymentProcessor cardPaymentProcessor)
        {
            _paymentService = paymentService;
            _transactionTerminalFactory = transactionTerminalFactory;
            _fiscalizationControlCheckStatusHandler = fiscalizationControlCheckStatusHandler;
            _cardPaymentProcessor = cardPaymentProcessor;
        }

        public CardPaymentResponse Handle(CardPaymentDtoEx input)
        {
            // Called before the amount lookup and terminal access, so anything it throws stops the
            // payment before the terminal is touched.
            _fiscalizationControlCheckStatusHandler.Handle();

            // The amount comes from the payment service, so any Amount already set on input is not
            // used.
            var paymentAmount = _paymentService.GetTransactionAmount(input.TransactionId);

            var terminal = _transactionTerminalFactory.CreateTerminal();
            if (terminal == null)
            {
                Logger.Error("Transaction terminal is not connected.");
                throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.TransactionTerminal, ErrorCodeEnum.DeviceNotAvailable));
            }

            // Handling terminal's statuses on card payment as well.
            terminal.TerminalStatusChanged += TransactionTerminalStatusChanged;
            try
            {
                // A fresh CardPaymentDtoEx carries the looked-up amount along with the caller's
                // id, description, user number and tokenization flag.
                return ProcessCardPayment(
                    new CardPaymentDtoEx
                    {
                        Amount = paymentAmount,
                        TransactionId = input.TransactionId,
                        PaymentDescription = input.PaymentDescription,
                        UserNumber = input.UserNumber,
                        ShouldTokenize = input.ShouldTokenize
                    });
            }
            finally
            {
                terminal.TerminalStatusChanged -= TransactionTerminalStatusChanged;
            }
        }

        /// <summary>
        /// Re-raises terminal status changes with the original sender. With no subscribers, the ?.
        /// skips the call.
        /// </summary>
        private void TransactionTerminalStatusChanged(object sender, TerminalStatusEventArgs e)
        {
            TerminalStatusChanged?.Invoke(sender, e);
        }
        private CardPaymentResponse ProcessCardPayment(CardPaymentDtoEx cardPaymentDto)
        {
            // Wraps the single id in a list so the shared processor notifies exactly this one
            // transaction. ShouldTokenize is carried over as TokenizeCreditCard.
            var paymentRequest = new ProcessCardPaymentRequest(
                cardPaymentDto.PaymentDescription,
                cardPaymentDto.UserNumber,
                cardPaymentDto.Amount,
                new List<string> { cardPaymentDto.TransactionId }) { TokenizeCreditCard = cardPaymentDto.ShouldTokenize };

            return _cardPaymentProcessor.Handle(paymentRequest);
        }
    }

}
