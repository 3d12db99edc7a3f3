/*
 * Drives a card dispenser for SignalR clients: issuing a card returns its number, and rejecting
 * discards the current card. Issuing prepares, reads and ejects the card, then starts a background
 * check of whether it was picked up and broadcasts the outcome to all clients. Each public call
 * runs its device work on a pool thread via Task.Run inside a card-supplier log file scope.
 */
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.CardSupplier;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Infrastructure.Devices;
using Microsoft.AspNetCore.SignalR;
using NLog;
using System;
using System.Threading.Tasks;

namespace SignalRHost.Hubs
{
    public class CardSupplierHub : Hub
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IDeviceFactory _deviceFactory;

        private readonly ICardSupplierSettings _cardSupplierSettings;

        /// <summary>
        /// Injected hub context used for broadcasts, because the pickup broadcast happens in a
        /// background task after the hub method has returned.
        /// </summary>
        private readonly IHubContext<CardSupplierHub> _hubContext;

        public CardSupplierHub(
            IDeviceFactory deviceFactory,
            ICardSupplierSettings cardSupplierSettings,
            IHubContext<CardSupplierHub> hubContext)
        {
            _deviceFactory = deviceFactory;
            _cardSupplierSettings = cardSupplierSettings;
            _hubContext = hubContext;
        }

        public Task<string> IssueNewCard(int[] trayNumbers)
        {
            using (LoggingManager.SetLogFileScope(LogFile.CardSupplier))
            {
                return Task.Run(() =>
                {
                    Logger.Trace("Invoking {methodName}", nameof(IssueNewCard));

                    try
                    {
                        var cardSupplier = GetCardSupplier();

                        var cardNumber = PrepareNewCard(cardSupplier);

                        // Fire-and-forget: the card number is returned without waiting for the
                        // pickup check, and a failure in that check is only logged, never reaching
                        // the caller.
                        Task.Run(() =>
                        {
                            try
                            {
                                SendCardStatus(cardSupplier);
                            }
                            catch (Exception exception)
                            {
                                Logger.Error(exception, "Error checking card pickup status.");
                            }
                        });

                        return cardNumber;
                    }
                    finally
                    {
                        Logger.Trace("Invoked {methodName}", nameof(IssueNewCard));
                    }
                });
            }
        }

        public Task RejectCard()
        {
            using (LoggingManager.SetLogFileScope(LogFile.CardSupplier))
            {
                return Task.Run(() =>
                {
                    Logger.Trace("Invoking {methodName}", nameof(RejectCard));

                    try
                    {
                        GetCardSupplier().RejectCard();
                    }
                    finally
                    {
                        Logger.Trace("Invoked {methodName}", nameof(RejectCard));
                    }
                });
            }
        }

        /// <summary>
        /// Runs prepare, read number and eject in that order; a failure at any step is logged, the
        /// card is rejected and the original exception is rethrown.
        /// </summary>
        private string PrepareNewCard(ICardSupplier cardSupplier)
        {
            try
            {
                cardSupplier.PrepareCard();

                var cardNumber = cardSupplier.ReadCardNumber();

                cardSupplier.EjectCard();

                return cardNumber;
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Error issuing new card. Card will be rejected");
                // If RejectCard itself throws here, that exception propagates in place of the
                // original one.
                cardSupplier.RejectCard();
                throw;
            }
        }

        private void SendCardStatus(ICardSupplier cardSupplier)
        {
            // A collected card is broadcast as true and left alone; an uncollected one is rejected
            // first and then broadcast as false, both under the SendCardStatus event name.
            if (cardSupplier.CheckIfCardCollected())
            {
                _hubContext.Clients.All.SendAsync("SendCardStatus", true);
                Logger.Info(
                    "Broadcasted card pickup status to clients. Card collected.");
                return;
            }

            Logger.Info("Card not picked up. Card will be deactivated and moved to the bin.");
            cardSupplier.RejectCard();

            _hubContext.Clients.All.SendAsync("SendCardStatus", false);
            Logger.Info(
                "Broadcasted card pickup status to clients. Card not collected.");
        }

        /// <summary>
        /// Resolves the configured card supplier on every call; a null from the factory becomes a
        /// DeviceNotConnected device exception.
        /// </summary>
        private ICardSupplier GetCardSupplier()
        {
            var cardSupplier = _deviceFactory.Create<ICardSupplier>(_cardSupplierSettings.SelectedCardSupplier);
            if (cardSupplier != null)
            {
                return cardSupplier;
            }

            Logger.Error("Card supplier is not connected.");
            throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.CardSupplier, ErrorCodeEnum.DeviceNotConnected));
        }
    }
}
