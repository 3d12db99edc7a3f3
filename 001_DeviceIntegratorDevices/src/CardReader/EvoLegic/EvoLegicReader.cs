/*
 * Polls a LEGIC card reader on a COM port once a second and broadcasts each newly read card id to
 * every SignalR client. Initialize builds the SDK wrapper over a native-call proxy and starts a
 * long-running listener loop that stops when the application exit token is cancelled. On each tick
 * ReadCard asks the SDK for a card id and consults the duplicate detector, which is cleared
 * whenever no card is present, before Push sends the notification. Dispose releases the proxy that
 * Initialize created.
 */
using Quaratro.Common;
using Quaratro.Common.Devices;
using DeviceIntegrator.Devices.BarcodeReader.Policy;
using DeviceIntegrator.Devices.CardReader.EvoLegic.LegicSdk;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Wrappers;
using LegacyWrapper.Client.Client;
using LegacyWrapper.Client.Configuration;
using LegacyWrapper.Client.Architecture;
using Microsoft.AspNetCore.SignalR;
using NLog;
using System;
using Quaratro.Common.Logs;
using System.Threading.Tasks;
using System.Threading;

namespace DeviceIntegrator.Devices.CardReader.EvoLegic
{
    [Device(DeviceKind.CardReader, nameof(EvoLegicReader), "Reader EVO LEGIC", typeof(ICardReaderSettings), typeof(IEvoLegicReaderSettings))]
    public class EvoLegicReader : BaseCardReader
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Serves both as the pause between polls and as the window the duplicate detector is built
        /// with.
        /// </summary>
        private static readonly TimeSpan CardReadInterval = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Only appears in the duplicate-scan log message; the detector itself is configured with
        /// CardReadInterval.
        /// </summary>
        private static readonly TimeSpan CardRescanTimeout = TimeSpan.FromSeconds(1);

        private readonly IEvoLegicReaderSettings _readerSettings;
        private readonly IApplicationExitCancellationTokenManager _applicationExitCancellationTokenManager;
        private ILegicDllCaller _legicDllCaller;
        private LegicSdkWrapper _legicSdk;
        private readonly DuplicatedCardScanDetector _duplicatedCardScanDetector;

        public EvoLegicReader(
            IEvoLegicReaderSettings readerSettings,
            IHubContext hubContext,
            IApplicationExitCancellationTokenManager applicationExitCancellationTokenManager,
            ITime time) : base(hubContext)
        {
            _readerSettings = readerSettings;
            _applicationExitCancellationTokenManager = applicationExitCancellationTokenManager;
            // The detector is shared by every poll of the listener loop, so it remembers the last
            // card across ticks.
            _duplicatedCardScanDetector = new DuplicatedCardScanDetector(time, CardReadInterval);
        }

        public override bool Initialize()
        {
            Logger.Info("Starting Legic reader initialization");

            // The LEGIC DLL is reached through a LegacyWrapper proxy built for the x86
            // architecture. These three setup steps run outside the try block, so a failure here
            // propagates to the caller rather than returning false.
            var wrapperConfig = WrapperConfigBuilder.Create().TargetArchitecture(TargetArchitecture.X86).Build();
            _legicDllCaller = WrapperProxyFactory<ILegicDllCaller>.GetInstance(wrapperConfig);
            _legicSdk = new LegicSdkWrapper(_legicDllCaller, ((uint)_readerSettings.ComPort));

            try
            {
                // Cancelling this token on application exit is the only thing that ends the
                // listener loop.
                CancellationToken cancellationToken = _applicationExitCancellationTokenManager.GetCancellationToken();

                // The returned task is not kept. Initialize returns true as soon as the loop is
                // scheduled, and later errors in the loop are only logged inside it.
                Task.Factory.StartNew(
                    async () => { await CardScanListenerTaskAsync(_legicSdk, cancellationToken); },
                    TaskCreationOptions.LongRunning);

                return true;
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Failed to initilize the Evo Legic reader.");
                return false;
            }
        }

        public override void Dispose()
        {
            try
            {
                // The proxy is null if Initialize never ran, and the null-conditional call makes
                // Dispose a no-op in that case. A failure is logged and then rethrown to the
                // caller.
                _legicDllCaller?.Dispose();
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Failed to dispose Legic SDK.");
                throw;
            }
        }

        public override void Push(object data)
        {
            using (LoggingManager.SetActionScope("Broadcast"))
            {
                // The data is cast to string, so callers must pass the card id as a string. The
                // second notification argument is left empty.
                CardScanNotification cardScanResult = new UserCardScanNotification((string)data, string.Empty);
                // The send task is discarded, so Push does not wait for delivery, and a failed
                // send is not seen here.
                _ = _hubContext.Clients.All.SendAsync(SendCardScanResultHubMethod, cardScanResult);
                Logger.Info("Card scan '{0}' sent using SignalR", cardScanResult.CardNumber);
            }
        }

        private async Task CardScanListenerTaskAsync(LegicSdkWrapper legicSdk, CancellationToken cancellationToken)
        {
            Logger.Info("New card reader task started");

            using (LoggingManager.SetLogFileScope(LogFile.CardReader, "ReadCardTask"))
            {
                try
                {
                    // Each pass polls once and then waits one second. Cancellation usually
                    // surfaces as an exception from the delay rather than through this check.
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        ReadCard(legicSdk);
                        await Task.Delay(CardReadInterval, cancellationToken);
                    }
                }
                catch (Exception exception)
                {
                    // A cancelled delay ends the loop quietly. Any other exception also ends the
                    // loop, but it is logged as an error and polling is not restarted.
                    if (exception.IsTaskCancelledException())
                        Logger.Debug("The card reader task has exited.");
                    else
                        Logger.Error(exception, "Unhandled error occurred when running the card reader task");
                }
            }
        }

        private void ReadCard(LegicSdkWrapper legicSdk)
        {
            var cardId = legicSdk.ReadCardId();

            // A null id means no card was read. Clearing the detector lets the same card count as
            // a new scan once it has been taken away and presented again.
            if (cardId == null)
            {
                _duplicatedCardScanDetector.Clear();
                return;
            }
            else if (_duplicatedCardScanDetector.IsDuplicatedCardScan(cardId))
            {
                // A card the detector reports as a repeat is logged and dropped without being
                // broadcast.
                Logger.Debug("Same card scan ({0}) in less ten {1}sek, ignoring.",
                    cardId,
                    CardRescanTimeout.TotalSeconds);

                return;
            }

            // Only ids that are non-null and not reported as repeats reach the SignalR broadcast.
            Push(cardId);
        }
    }
}
