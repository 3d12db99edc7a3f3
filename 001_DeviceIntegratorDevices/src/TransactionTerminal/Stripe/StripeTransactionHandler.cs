/*
 * Runs a card-present payment on the configured Stripe reader. It configures Stripe, creates an
 * automatically captured payment intent for the amount, and then asks the reader to process that
 * intent. The result carries the intent id, amount and payment key. Any exception inside the try
 * becomes a cancelled, not-processed result instead of being thrown. CancelPendingTransaction
 * cancels the reader's current action and returns true or false. Both operations call
 * ConfigureStripe first, which validates the settings and rewrites the global API key.
 */
using DeviceIntegrator.Devices.Extensions;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using Stripe;
using Stripe.Terminal;
using System;
using System.Linq;

namespace DeviceIntegrator.Devices.TransactionTerminal.Stripe
{
    [Dependency]
    public class StripeTransactionHandler : IStripeTransactionHandler
    {
        private readonly IStripeSettings _stripeSettings;
        private readonly IStripeConfigurationService _configurationService;
        
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public StripeTransactionHandler(IStripeSettings stripeSettings, IStripeConfigurationService configurationService)
        {
            _stripeSettings = stripeSettings;
            _configurationService = configurationService;
        }

        public StripeTransactionResult ExecuteTransaction(TransactionDto dto)
        {
            // Single() throws when TransactionIds has zero or several entries; because this runs
            // before the try, that exception reaches the caller rather than becoming a failed
            // result.
            var paymentKey = dto.TransactionIds.Single();
            try
            {
                var requestOptions = _configurationService.ConfigureStripe();
                var paymentIntentCreateOptions =
                    new PaymentIntentCreateOptions
                    {
                        Currency = _stripeSettings.Currency,
                        AllowedPaymentMethodTypes = new() { "card_present" },
                        CaptureMethod = "automatic",
                        Amount = dto.Amount.CurrencyToLongByCulture(_stripeSettings.Currency),
                        Description = paymentKey
                    };
                var paymentIntentService = new PaymentIntentService();
                
                var paymentIntent = paymentIntentService.Create(paymentIntentCreateOptions, requestOptions);
                Logger.Info("Created payment intent {paymentIntentId}", paymentIntent.Id);

                var createReaderProcessPaymentIntentOptions =
                    new ReaderProcessPaymentIntentOptions
                    {
                        PaymentIntent = paymentIntent.Id,
                    };
                var readerService = new ReaderService();
                // The reader returned here is only logged; the result below does not depend on its
                // contents.
                var result = readerService.ProcessPaymentIntent(_stripeSettings.ReaderId, createReaderProcessPaymentIntentOptions, requestOptions);
                Logger.Info("Reader result {result}", result);
                // On this path SetTransactionStatus is not called, so VerifyIsSuccess stays false
                // and TransactionStatusOut keeps its default until a caller sets them.
                return new StripeTransactionResult(paymentIntent.Id, dto.Amount, paymentKey);
            }
            catch (Exception exception)
            {
                // First() gives the same id as the Single() above, since only one id can reach
                // this point.
                Logger.Error(exception, "Error processing transaction " + dto.TransactionIds.First());
                // The empty payment id shows that no intent id is available, whether the failure
                // came before or after the intent was created.
                var transactionResult = new StripeTransactionResult(string.Empty, dto.Amount, paymentKey)
                {
                    TransactionCancelled = true
                };
                // This makes VerifyIsSuccess false and sets TransactionStatusOut to NotProcessed.
                transactionResult.SetTransactionStatus(false);
                return transactionResult;
            }
        }
        
        public bool CancelPendingTransaction()
        {
            try
            {
                var requestOptions = _configurationService.ConfigureStripe();
                var readerService = new ReaderService();
                // Any exception, including invalid settings from ConfigureStripe, is logged and
                // gives false.
                readerService.CancelAction(_stripeSettings.ReaderId, null, requestOptions);
                return true;
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Failed to cancel reader action");
                return false;
            }
        }
    }
}
