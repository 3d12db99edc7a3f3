/*
 * Drives one CRT-591 over a serial port. Initialize stores the native handle in Hdle and Dispose
 * resets it to 0; every other call uses that handle, so Initialize must succeed first. Card-moving
 * steps log and rethrow failures. A failed eject falls back to rejecting the card, and a failed
 * reject reopens the device before rethrowing. Stacker and bin warnings from replies, and device
 * error codes from failed activations, go through the status notifier. Pickup is detected by
 * polling the front sensor once a second.
 */
using Quaratro.Common;
using DeviceIntegrator.Devices.CardSupplier.CRT591.Communication;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using System;
using System.Threading.Tasks;

namespace DeviceIntegrator.Devices.CardSupplier.CRT591
{
    [Dependency]
    public class Crt591Executor : ICrt591Executor
    {
        private readonly ICrt591Settings _crt591Settings;
        private readonly ICardSupplierSettings _cardSupplierSettings;
        private readonly ICardSupplierStatusNotifier _statusNotifier;
        private readonly IApplicationExitCancellationTokenManager _applicationExitCancellationTokenManager;
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private uint Hdle { get; set; }
        private const string DeviceModel = "CRT-591";

        public Crt591Executor(ICrt591Settings crt591Settings, ICardSupplierSettings cardSupplierSettings, ICardSupplierStatusNotifier statusNotifier, IApplicationExitCancellationTokenManager applicationExitCancellationTokenManager)
        {
            _cardSupplierSettings = cardSupplierSettings;
            _statusNotifier = statusNotifier;
            _applicationExitCancellationTokenManager = applicationExitCancellationTokenManager;
            _crt591Settings = crt591Settings;
        }

        public bool Initialize()
        {
            try
            {
                // The port name is built from the configured number, for example 3 gives "COM3"; a
                // zero handle means the open failed.
                Hdle = Crt591Dll.CommOpen($"COM{_crt591Settings.ComPort}");

                if (Hdle == 0)
                {
                    Logger.Error("COM{port} error", _crt591Settings.ComPort);
                    return false;
                }

                Logger.Info("COM{port} opened", _crt591Settings.ComPort);
                // A device-reported failure here throws and is caught below, so the method returns
                // false while Hdle keeps the opened handle.
                Crt591Operations.InitializeDevice(Hdle, out var status);

                if (status.ShouldSendNotification)
                {
                    _statusNotifier.SendNotification(DeviceModel, status.CardSupplierStatus, null);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to initialize CRT-591 card supplier");
                return false;
            }
        }

        public void Dispose()
        {
            try
            {
                // Also reached from RejectCard on failure; CommClose receives 0 if the port was
                // never opened or is already closed.
                Crt591Dll.CommClose(Hdle);
                Hdle = 0;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on disposing the card supplier");
            }
        }

        public void PrepareCard()
        {
            try
            {
                Crt591Operations.MoveToRfPosition(Hdle);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to prepare card");
                throw;
            }
        }

        public void EjectCard()
        {
            try
            {
                Crt591Operations.MoveToFrontWithHold(Hdle);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to eject card. Card will be deactivated and moved to the bin");
                // Rejecting before rethrowing sends the card to the bin instead of leaving it in
                // the channel. If RejectCard throws, its exception replaces this one.
                RejectCard();
                throw;
            }
        }

        public string ActivateAndReadCardNumber()
        {
            try
            {
                var cardUid = Crt591Operations.ActivateCard(Hdle, _cardSupplierSettings.CardNumberFormat, out var status);

                // Trims only when the UID is longer than CardLength. With CardLength 8 and
                // "1234567890", GetLastXDigits keeps "34567890"; otherwise the result is
                // "12345678".
                if (_crt591Settings.CardLength < cardUid.Length)
                {
                    var oldValue = cardUid;
                    cardUid = _crt591Settings.GetLastXDigits
                        ? cardUid.Substring(cardUid.Length - _crt591Settings.CardLength, _crt591Settings.CardLength)
                        : cardUid.Substring(0, _crt591Settings.CardLength);

                    Logger.Info("Card number adjusted from {CardUid} to {TrimmedCardUid}", oldValue, cardUid);
                }

                if (status.ShouldSendNotification)
                {
                    _statusNotifier.SendNotification(DeviceModel, status.CardSupplierStatus, null);
                }

                return cardUid;
            }
            catch (Exception e)
            {
                // Only device-reported failures are forwarded, with code and message in
                // DeviceError; transport errors and unsupported cards are only logged. The card is
                // not moved here; RejectCard is a separate call.
                if (e is Crt591OperationFailedException operationFailedException)
                {
                    _statusNotifier.SendNotification(DeviceModel, null, operationFailedException.DeviceError);
                }

                Logger.Error(e, "Failed to activate card. Card will be deactivated and moved to the bin");
                throw;
            }
        }

        public void RejectCard()
        {
            try
            {
                Crt591Operations.DeactivateAndMoveToBin(Hdle);
            }
            catch (Exception e)
            {
                // Closes and reopens the port to start the device over. Initialize's false result
                // is ignored, and the original exception still propagates.
                Logger.Error(e, "Failed to reject card. Initializing device again...");
                Dispose();
                Initialize();
                throw;
            }
        }

        public async Task<bool> CheckIfCardCollectedAsync()
        {
            // The token ends the wait when the application exits; Task.Delay then throws
            // TaskCanceledException, which is not caught here.
            var cancellationToken = _applicationExitCancellationTokenManager.GetCancellationToken();
            // One poll per second, so PickupTimeoutInSeconds 30 means at most 30 sensor checks;
            // zero or a negative value returns false at once.
            var numberOfIterations = _crt591Settings.PickupTimeoutInSeconds;

            for (var i = 0; i < numberOfIterations; i++)
            {
                // The delay comes before the first check, so a card taken at once is still
                // reported only after one second.
                await Task.Delay(1000, cancellationToken);

                // A device error from the sensor query throws out of the loop instead of counting
                // as not collected.
                if (Crt591Operations.CheckIfNoCardInTheFront(Hdle))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
