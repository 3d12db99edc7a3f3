/*
 * Sends a scanned-card notification to connected clients, encrypting it first when it holds
 * credit-card data. Notify checks for null, then branches on the runtime type. A
 * CreditCardScanNotification goes through IEncrypter, and the resulting string is sent on the
 * credit-card channel of the hub wrapper. Any other notification is passed to the plain channel as
 * is. Any exception raised inside is caught and logged, so Notify does not throw to its caller.
 */
using System;
using DeviceIntegrator.Devices.BarcodeReader.Policy;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Encryption;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;

namespace DeviceIntegrator.Devices.BarcodeReader.Handler
{
    [Dependency]
    public sealed class ClientNotifier : IClientNotifier
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IEncrypter _encrypter;
        private readonly IHubContextWrapper _hubContext;

        public ClientNotifier(IEncrypter encrypter, IHubContextWrapper hubContext)
        {
            _encrypter = encrypter;
            _hubContext = hubContext;
        }

        public void Notify(CardScanNotification notification)
        {
            try
            {
                ContractValidation.IsNotNull(notification, "Not able to notify client. Null value has been received.");

                // This type test must come first: a credit-card notification is also a
                // CardScanNotification, and in the else branch it would be sent without
                // encryption.
                if (notification is CreditCardScanNotification creditCardNotification)
                {
                    var encrypted = _encrypter.Encrypt(creditCardNotification);
                    _hubContext.NotifyCreditCardScanNotification(encrypted);

                    Logger.Info($"{nameof(ClientNotifier)}.{nameof(this.Notify)}:: Scanned credit card data has been sent to connected clients.");
                }
                else
                {
                    _hubContext.NotifyCardScanNotification(notification);

                    Logger.Info($"{nameof(ClientNotifier)}.{nameof(this.Notify)}:: Scanned card has been sent to connected clients.");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, $"{nameof(ClientNotifier)}.{nameof(this.Notify)}.");
            }
        }
    }
}
