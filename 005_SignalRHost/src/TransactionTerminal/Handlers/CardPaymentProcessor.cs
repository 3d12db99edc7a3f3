/*
 * Runs a card payment on the transaction terminal and then notifies the outcome once for each
 * transaction id. ProcessCardPaymentRequest carries the amount, an optional description and user
 * number, and the ids. CardPaymentProcessor.Handle turns that request into a TransactionDto,
 * executes it on a terminal taken from the factory, and wraps the result in a CardPaymentResponse.
 * It then passes that response to ICardPaymentNotifier. A zero amount skips the terminal and is
 * reported as an authorised empty response.
 */
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;
using SignalRHost.TransactionTerminal.Factories;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaratro.Common.Logs;
using SignalRHost.Dto;
using DeviceIntegrator.Devices.TransactionTerminal;

namespace SignalRHost.TransactionTerminal.Handlers
{
    /// <summary>
    /// Immutable except for TokenizeCreditCard, which callers set after construction through an
    /// object initializer.
    /// </summary>
    public sealed class ProcessCardPaymentRequest : ICardPaymentEx
    {
        #region Public properties

        public string PaymentDescription { get; }

        public string UserNumber { get; }

        public decimal Amount { get; }

        public IList<string> TransactionIds { get; }

        public bool TokenizeCreditCard { get; set; }

        #endregion

        #region Constructor

        public ProcessCardPaymentRequest(string paymentDescription, string userNumber, decimal amount, IList<string> transactionIds)
        {
            PaymentDescription = paymentDescription;
            UserNumber = userNumber;
            Amount = amount;
            // A null id list becomes an empty read-only list, so later loops over TransactionIds
            // run zero times instead of throwing. ReadOnlyCollection stops callers from adding ids
            // through this property, but it wraps the passed list rather than copying it.
            TransactionIds = new ReadOnlyCollection<string>(transactionIds ?? new string[0]);
        }

        #endregion
    }

    [Dependency]
    public sealed class CardPaymentProcessor : ICardPaymentProcessor
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ITransactionTerminalFactory _transactionTerminalFactory;
        private readonly ICardPaymentNotifier _cardPaymentNotifier;

        public CardPaymentProcessor(ITransactionTerminalFactory transactionTerminalFactory, ICardPaymentNotifier cardPaymentNotifier)
        {
            _transactionTerminalFactory = transactionTerminalFactory;
            _cardPaymentNotifier = cardPaymentNotifier;
        }

        public CardPaymentResponse Handle(ProcessCardPaymentRequest paymentRequest)
        {
            // Negative amounts are rejected here. Zero passes and is handled just below.
            ContractValidation.Equality.IsGreaterOrEqualThan(paymentRequest.Amount, 0m, "Requested amount can't be lower than 0.");

            // A zero total needs no card. For example, a 0.00 bill is reported as Authorised and
            // every transaction id is notified as succeeded, without ever contacting the terminal.
            if (paymentRequest.Amount == 0m)
            {
                var emptyPaymentResponse = CardPaymentResponse.Empty(TransactionStatusOut.Authorised);
                NotifyCardPayment(true, paymentRequest, emptyPaymentResponse);
                return emptyPaymentResponse;
            }

            // A blank or whitespace-only description or user number becomes None, so the terminal
            // sees it as absent rather than as an empty string. TokenizeCreditCard is copied
            // through unchanged.
            var paymentTransactionDto = new TransactionDto(
                paymentRequest.TransactionIds,
                paymentRequest.Amount,
                !string.IsNullOrWhiteSpace(paymentRequest.PaymentDescription)
                    ? (IOptional<string>) new Some<string>(paymentRequest.PaymentDescription)
                    : new None<string>(),
                !string.IsNullOrWhiteSpace(paymentRequest.UserNumber)
                    ? (IOptional<string>) new Some<string>(paymentRequest.UserNumber)
                    : new None<string>()) {TokenizeCreditCard = paymentRequest.TokenizeCreditCard};
            var terminalProcessingResult = _transactionTerminalFactory.CreateTerminal().ExecuteTransaction(paymentTransactionDto);
            var paymentResponse = new CardPaymentResponse(terminalProcessingResult);

            // Success is judged by VerifyIsSuccess on the raw terminal result, not by any flag on
            // the wrapped response.
            NotifyCardPayment(terminalProcessingResult.VerifyIsSuccess(), paymentRequest, paymentResponse);
            return paymentResponse;
        }

        /// <summary>
        /// Every id receives the same response object. With an empty TransactionIds list neither
        /// loop runs, so nothing is notified or logged.
        /// </summary>
        private void NotifyCardPayment(bool paymentSucceeded, ProcessCardPaymentRequest paymentRequest, CardPaymentResponse paymentResponse)
        {
            if (paymentSucceeded)
            {
                foreach (var txId in paymentRequest.TransactionIds)
                {
                    _cardPaymentNotifier.NotifySuccessPayment(paymentResponse, txId);
                    Logger.Info("The terminal has successfully processed the transaction {0}.", txId);
                }
            }
            else
            {
                foreach (var txId in paymentRequest.TransactionIds)
                {
                    _cardPaymentNotifier.NotifyFailedPayment(paymentResponse, txId);
                    // The failure log repeats a dump of the whole response for each id.
                    Logger.Error("The terminal has failed to process the transaction {0}: {1}.", txId, paymentResponse.Dump());
                }
            }
        }
    }
}
