/*
 * Turns raw reader input into a client notification. Handle validates the notification and its
 * text, then asks the policy factory for the first policy that accepts the input. It runs that
 * policy and passes the outcome to the client notifier. Processing stops with an error log when no
 * policy accepts the input or when the chosen policy yields no outcome.
 */
using DeviceIntegrator.Devices.BarcodeReader.Policy;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;

namespace DeviceIntegrator.Devices.BarcodeReader.Handler
{
    [Dependency]
    public sealed class ReaderNotificationReceivedHandler : IReaderNotificationReceivedHandler
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IClientNotifier _clientNotifier;
        private readonly ICardScanPolicyFactory _policyFactory;

        public ReaderNotificationReceivedHandler(IClientNotifier clientNotifier, ICardScanPolicyFactory policyFactory)
        {
            _policyFactory = policyFactory;
            _clientNotifier = clientNotifier;
        }

        public void Handle(ReaderNotification notification)
        {
            // These checks sit outside any try block, so whatever they raise reaches the caller of
            // Handle.
            ContractValidation.IsNotNull(notification, "Not able to process notification. Null has been received.");
            ContractValidation.Strings.IsNotEmpty(notification.Input, "Not able to process notification. Null input has been received.");

            var input = notification.Input;

            var policyToUse = _policyFactory.Create(input);

            if (!policyToUse.HasValue)
            {
                Logger.Error($"{nameof(ReaderNotificationReceivedHandler)}.{nameof(this.Handle)}:: Not able to process notification. Can't create policy to handle received data.");
                return;
            }

            var result = policyToUse.Value.Use(input);

            // An invalid result is only logged and processing continues. A result that carries
            // errors but also has an outcome is still sent to clients.
            if (!result.IsValid)
            {
                Logger.Error($"{nameof(ReaderNotificationReceivedHandler)}.{nameof(this.Handle)}:: Policy returns following errors: {result}.");
            }

            if (!result.HasValue)
            {
                Logger.Error($"{nameof(ReaderNotificationReceivedHandler)}.{nameof(this.Handle)}:: Received input was not handled by any policy. Null result received.");
                return;
            }

            _clientNotifier.Notify(result.Outcome);
        }
    }
}
