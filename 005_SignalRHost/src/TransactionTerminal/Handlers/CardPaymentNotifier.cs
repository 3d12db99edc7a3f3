/*
 * Reports the outcome of a terminal card payment to the payment service for one transaction id. It
 * builds a success or failure request from the terminal response and a copy of its receipt text.
 * Both paths validate their inputs first, then catch and log any exception the payment service
 * throws instead of passing it on. On the success path, if the service does not confirm the
 * payment (returns false or throws), the response is saved as a new operation in the local
 * database instead. On the failure path, the outcome is only logged.
 */
using System;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;
using SignalRHost.Base;

namespace SignalRHost.TransactionTerminal.Handlers
{
    [Dependency]
    public sealed class CardPaymentNotifier : ICardPaymentNotifier
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ITerminalPaymentService _paymentService;
        private readonly ITransactionLocalDbService _transactionLocalDbService;

        public CardPaymentNotifier(ITerminalPaymentService paymentService, ITransactionLocalDbService transactionLocalDbService)
        {
            _paymentService = paymentService;
            _transactionLocalDbService = transactionLocalDbService;
        }

        public void NotifySuccessPayment(CardPaymentResponse paymentResponse, string transactionId)
        {
            ContractValidation.IsNotNull(paymentResponse, "CardPaymentResponse cannot be null.");
            ContractValidation.Strings.IsNotEmpty(transactionId, "TransactionId cannot be empty.");
            // The success path refuses a response whose IsSuccess is false, and
            // NotifyFailedPayment keeps the mirror rule, so the caller must pick the method that
            // matches the response.
            ContractValidation.Validate(() => paymentResponse.IsSuccess, "Payment has failed and cannot be marked as confirmed.");

            // Stays false when the service throws, which sends the payment into the local database
            // save below.
            bool paymentWasConfirmed = false;
            // Only the receipt text is carried over, into a fresh TerminalReceipt. A response with
            // no receipt sends null.
            var terminalReceipt = paymentResponse.TerminalReceipt != null
                ? new TerminalReceipt {ReceiptAsString = paymentResponse.TerminalReceipt.ReceiptAsString}
                : null;

            try
            {
                paymentWasConfirmed = _paymentService.CreditCardPaymentSucceed(
                    new NotifyCreditCardPaymentRequestSuccess(
                        paymentResponse.CollectedAmount,
                        transactionId,
                        paymentResponse.PaymentNumber,
                        paymentResponse.CreditCardName,
                        paymentResponse.CreditCardNumber,
                        false,
                        terminalReceipt
                        )
                    );
            }
            catch (Exception ex)
            {
                // Logged and not rethrown, so a service error never reaches the caller.
                // paymentWasConfirmed keeps its false value and the local save runs.
                Logger.Error(ex, "CardPaymentNotifier.NotifySuccessPayment:: Failed to notify processed payment..");
            }

            if (paymentWasConfirmed)
            {
                Logger.Info("CardPaymentNotifier.NotifySuccessPayment:: Payment has been notified as succeeded.");
            }
            else
            {
                Logger.Info("CardPaymentNotifier.NotifySuccessPayment:: Save new operation in the local DB due to notify payment failure.");
                // The CardPaymentDtoEx passed here is built from the transaction id alone through
                // For. This call is outside the try, so an exception from the local database does
                // reach the caller.
                _transactionLocalDbService.SaveNewOperationIntoLocalDb(paymentResponse, new CardPaymentDtoEx().For(transactionId));
            }
        }

        public void NotifyFailedPayment(CardPaymentResponse paymentResponse, string transactionId)
        {
            ContractValidation.IsNotNull(paymentResponse, "CardPaymentResponse cannot be null.");
            ContractValidation.Strings.IsNotEmpty(transactionId, "TransactionId cannot be empty.");
            ContractValidation.Validate(() => !paymentResponse.IsSuccess, "Payment has succeeded and cannot be marked as failed.");

            // Only decides which log message is written. A failed or unanswered failure
            // notification is not stored in the local database, unlike the success path.
            bool paymentWasNotified = false;
            var terminalReceipt = paymentResponse.TerminalReceipt != null
                ? new TerminalReceipt { ReceiptAsString = paymentResponse.TerminalReceipt.ReceiptAsString }
                : null;

            try
            {
                paymentWasNotified = _paymentService.CreditCardPaymentFailed(
            new NotifyCreditCardPaymentRequestFailed(
                transactionId,
                paymentResponse.PaymentNumber,
                paymentResponse.CreditCardName,
                paymentResponse.CreditCardNumber,
                false,
                terminalReceipt
                ));

            } 
            catch (Exception ex)
            {
                // Swallowed like the success path, so paymentWasNotified stays false and only the
                // log below records it.
                Logger.Error(ex, "CardPaymentNotifier.NotifyFailedPayment:: Failed to notify not processed payment..");
            }

            Logger.Info(paymentWasNotified
                ? "CardPaymentNotifier.NotifyFailedPayment:: Payment has been notified as failed."
                : "CardPaymentNotifier.NotifyFailedPayment:: Payment has not been notified as failed.");
        }
    }
}
