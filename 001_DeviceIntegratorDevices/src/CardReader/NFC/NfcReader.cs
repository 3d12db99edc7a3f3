/*
 * Polls a smart-card reader about once a second and broadcasts each card number it reads to all
 * connected hub clients. Initialize opens a resource-manager context, picks a reader name and
 * starts a background loop bound to the application-exit token. On every pass the loop runs
 * ReadCard, which calls TryReadCard and, for the decimal formats, TryConvertUidToCardNumber. The
 * resource manager is shared by Initialize, every pass and Dispose. The duplicate detector sits
 * between a successful read and Push, so a card it reports as a repeat is logged and not pushed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quaratro.Common;
using Quaratro.Common.Devices;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.CardReader.Gantner;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Wrappers;
using Microsoft.AspNetCore.SignalR;
using NLog;
using GalmeLor.SmartCard;
using GalmeLor.SmartCard.Util;

namespace DeviceIntegrator.Devices.CardReader.NFC
{
    [Device(DeviceKind.CardReader, "NfcReader", "NfcReader", typeof(ICardReaderSettings), typeof(INfcReaderSettings))]
    public class NfcReader : BaseCardReader
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Pause between polling passes; the same interval is handed to the duplicate detector.
        /// </summary>
        private static readonly TimeSpan CardReadInterval = TimeSpan.FromSeconds(1.0);

        /// <summary>
        /// Used only in the log message for an ignored repeat scan.
        /// </summary>
        private static readonly TimeSpan CardRescanTimeout = TimeSpan.FromSeconds(1.0);

        private readonly INfcReaderSettings _nfcReaderSettings;
        private readonly IApplicationExitCancellationTokenManager _applicationExitCancellationTokenManager;

        private SCardResourceManager _cardResourceManager;
        private readonly DuplicatedCardScanDetector _duplicatedCardScanDetector;

        /// <summary>
        /// Width in bytes of the unsigned 64-bit value a UID is packed into for the decimal
        /// formats; longer UIDs are rejected.
        /// </summary>
        private const int DecimalCardNumberFormatLength = 8;

        public NfcReader(INfcReaderSettings nfcReaderSettings, IHubContext hubContext, IApplicationExitCancellationTokenManager applicationExitCancellationTokenManager, ITime time) : base(hubContext)
        {
            _nfcReaderSettings = nfcReaderSettings;
            _applicationExitCancellationTokenManager = applicationExitCancellationTokenManager;
            _duplicatedCardScanDetector = new DuplicatedCardScanDetector(time, CardReadInterval);
        }

        /// <summary>
        /// Returns false, with the cause logged, when the context cannot be established, no reader
        /// name is found or anything throws. On true the polling task is already running. The card
        /// number format is read once here and passed by value, so a later settings change does not
        /// reach a running loop.
        /// </summary>
        public override bool Initialize()
        {
            Logger.Info("Starting NFC reader initialization");

            try
            {
                _cardResourceManager = new SCardResourceManager();
                if (!_cardResourceManager.EstablishContext(SCardContextScope.User))
                {
                    Logger.Error("Unable to initialize SCardResourceManager, the initialization failed.");
                    return false;
                }

                if (!TryGetConfiguredNfcReaderNameOrFallback(out string nfcReaderName))
                {
                    Logger.Error("No availible NFC readers, the initialization failed.");
                    return false;
                }

                Logger.Info("Using NFC reader with name '{0}'", nfcReaderName);

                CardNumberFormat cardNumberFormat = _nfcReaderSettings.CardNumberFormat;
                Logger.Info("NFC reader card number format: {0}", cardNumberFormat);

                var cancellationToken = _applicationExitCancellationTokenManager.GetCancellationToken();
                // The started task is not kept; it ends when the application-exit token is
                // cancelled.
                Task.Factory.StartNew(async () => await CardScanListenerTaskAsync(nfcReaderName, cardNumberFormat, cancellationToken), TaskCreationOptions.LongRunning);

                return true;
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Failed to initilize the NFC reader.");
                return false;
            }
        }

        /// <summary>
        /// Prefers the configured reader when the system lists it under any casing; otherwise it
        /// falls back through the name tests below, which are case-sensitive. Returns false only
        /// when no reader is listed or the chosen name is blank. Example: with a configured name
        /// that is not listed and no listed name matching any test, the first listed reader is
        /// chosen.
        /// </summary>
        private bool TryGetConfiguredNfcReaderNameOrFallback(out string nfcReaderName)
        {
            var readerNames = new List<string>();
            readerNames = _cardResourceManager.ListReaders(readerNames.ToArray());
            if (readerNames.Count == 0)
            {
                Logger.Error("Empty availible reader list.");
                nfcReaderName = null;
                return false;
            }

            string selectedNfcReaderName = _nfcReaderSettings.SelectedNfcReader;
            if (!string.IsNullOrWhiteSpace(selectedNfcReaderName))
            {
                if (readerNames.Any(rn => string.Equals(rn, selectedNfcReaderName, StringComparison.OrdinalIgnoreCase)))
                {
                    Logger.Info("Configured NFC reader: '{0}'", selectedNfcReaderName);
                    nfcReaderName = selectedNfcReaderName;
                    return true;
                }

                Logger.Warn("Cannot find configured NFC reader '{0}'. Available readers: {1}. Choosing ACS reader if exists.", selectedNfcReaderName, string.Join(", ", readerNames.Select(rn => $"'{rn}'")));
            }
            else
            {
                Logger.Warn("The NFC reader is not configured, fallback will be used.");
            }

            // Each test runs only if the one before found nothing. A name that starts with the
            // prefix and also holds the second substring wins over one that only starts with the
            // prefix. That in turn wins over one merely containing the prefix, and the first
            // listed name comes last.
            var fallbackReaderName = readerNames.FirstOrDefault(x => x.StartsWith("ACS") && x.Contains("PICC"))
                                     ?? readerNames.FirstOrDefault(x => x.StartsWith("ACS"))
                                     ?? readerNames.FirstOrDefault(x => x.Contains("ACS"))
                                     ?? readerNames.FirstOrDefault();

            nfcReaderName = fallbackReaderName;
            return !string.IsNullOrWhiteSpace(fallbackReaderName);
        }

        private async Task CardScanListenerTaskAsync(string nfcReaderName, CardNumberFormat cardNumberFormat, CancellationToken cancellationToken)
        {
            Logger.Info("New card reader task started");
            using (LoggingManager.SetLogFileScope(LogFile.CardReader, "ReadCardTask"))
            {
                try
                {
                    // A pass reads at most one card and then waits CardReadInterval. Cancellation
                    // during the wait throws and is caught below, which is the normal way out.
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        ReadCard(nfcReaderName, cardNumberFormat);

                        await Task.Delay(CardReadInterval, cancellationToken);
                    }
                }
                catch (Exception exception)
                {
                    // Cancellation is logged at debug level; any other exception ends the loop
                    // with an error log, and no new loop is started.
                    if (exception.IsTaskCancelledException())
                    {
                        Logger.Debug("The card reader task has exited.");
                    }
                    else
                    {
                        Logger.Error(exception, "Unhandled error occurred when running the card reader task");
                    }
                }
            }
        }

        private void ReadCard(string nfcReaderName, CardNumberFormat cardNumberFormat)
        {
            // A new card session is opened and disposed on each pass, so no connection is held
            // between polls.
            using (var cardExpress = new CardQuickXs(_cardResourceManager))
            {
                try
                {
                    // Exclusive access keeps other applications off the card during the read. When
                    // connecting fails the detector is cleared, so the next successful read is
                    // judged against an empty history.
                    if (!cardExpress.Connect(nfcReaderName, SCardAccessMode.Exclusive, SCardProtocolIdentifiers.AnyProtocol))
                    {
                        _duplicatedCardScanDetector.Clear();
                        return;
                    }

                    // A failed read returns without touching the detector; the reason is already
                    // logged in TryReadCard.
                    if (!TryReadCard(cardExpress, cardNumberFormat, out string cardNumber))
                    {
                        return;
                    }

                    using (LoggingManager.SetActionScope("ReadCard::" + cardNumber))
                    {
                        // Checked only after a successful read, so the detector compares card
                        // numbers in their final formatted form.
                        if (_duplicatedCardScanDetector.IsDuplicatedCardScan(cardNumber))
                        {
                            Logger.Debug("Same card scan ({0}) in less ten {1}sek, ignoring.", cardNumber, CardRescanTimeout.TotalSeconds);
                            return;
                        }

                        Push(cardNumber);
                    }
                }
                catch (SCardException exception)
                {
                    // Both catches keep an error inside this pass so the polling loop keeps
                    // running; the smart-card exception also logs its native response code.
                    Logger.Error(exception, "Exception occurred when reading NFC card with following response code: {0}", exception.NativeSystemResponseCode);
                }
                catch (Exception exception)
                {
                    Logger.Error(exception, "Exception occurred when reading NFC card.");
                }
            }
        }

        /// <summary>
        /// Returns false, with cardNumber null, when the card is not contactless, gives no UID, or
        /// has a UID too long for the decimal buffer. Decimal reverses the UID before packing it
        /// and ReverseDecimal packs it as read. Any other format yields the hex text of the UID as
        /// read.
        /// </summary>
        private static bool TryReadCard(CardQuickXs cardExpress, CardNumberFormat cardNumberFormat, out string cardNumber)
        {
            var nfcCard = new NfcCard(cardExpress);
            if (!nfcCard.isContactless())
            {
                Logger.Debug("The card is not connected via contactless interface, skipping");
                cardNumber = default;
                return false;
            }

            var uidBytes = nfcCard.GetUID();
            if (uidBytes == null)
            {
                Logger.Debug("The card has empty UID, skipping");
                cardNumber = default;
                return false;
            }

            switch (cardNumberFormat)
            {
                case CardNumberFormat.Decimal:
                    // Array.Reverse works in place on the array GetUID returned. Example on a
                    // little-endian host: UID 01 02 becomes 02 01 and packs to 0x0102, which is
                    // 258. ReverseDecimal packs 01 02 to 0x0201, which is 513.
                    Array.Reverse(uidBytes);
                    if (!TryConvertUidToCardNumber(uidBytes, out cardNumber))
                    {
                        cardNumber = default;
                        return false;
                    }

                    Logger.Info("NFC card number after decoding: {0} ({1} format)", cardNumber, cardNumberFormat);
                    return true;
                case CardNumberFormat.ReverseDecimal:
                    if (!TryConvertUidToCardNumber(uidBytes, out cardNumber))
                    {
                        cardNumber = default;
                        return false;
                    }

                    Logger.Info("NFC card number after decoding: {0} ({1} format)", cardNumber, cardNumberFormat);
                    return true;
                default:
                    cardNumber = CardHex.FromByteArray(uidBytes);
                    Logger.Info("NFC card number hex value: {0} ({1} format)", cardNumber, cardNumberFormat);
                    return true;
            }
        }

        /// <summary>
        /// Zero-pads the UID to eight bytes at the end of the buffer and reads it as an unsigned
        /// 64-bit integer in the host's byte order, so on a little-endian host the first array byte
        /// is the least significant. A UID of up to eight bytes always fits; nine or more fail and
        /// are logged in hex.
        /// </summary>
        private static bool TryConvertUidToCardNumber(byte[] uid, out string cardNumber)
        {
            if (uid.Length > DecimalCardNumberFormatLength)
            {
                Logger.Error("Not supported card number, too long byte array: {0}", CardHex.FromByteArray(uid));
                cardNumber = default;
                return false;
            }

            var buffer = new byte[DecimalCardNumberFormatLength];
            Array.Clear(buffer, 0, buffer.Length);
            Array.Copy(uid, 0, buffer, 0, uid.Length);
            cardNumber = BitConverter.ToUInt64(buffer, 0).ToString();
            return true;
        }

        /// <summary>
        /// Logs any failure and rethrows it, so the caller still sees it. The polling task is not
        /// stopped here; it ends through the application-exit token.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                _cardResourceManager?.Dispose();
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Failed to dispose card resource manager.");
                throw;
            }
        }

        /// <summary>
        /// Expects data to be the card number string; any other type fails the cast and is logged
        /// in the catch. LockerNumber is always empty for this reader. The send is started and not
        /// awaited, so the catch covers only errors raised before SendAsync returns.
        /// </summary>
        public override void Push(object data)
        {
            using (LoggingManager.SetActionScope("Broadcast"))
            {
                try
                {
                    var dataTransferObject = new
                    {
                        CardNumber = (string)data,
                        LockerNumber = string.Empty
                    };
                    _hubContext.Clients.All.SendAsync(SendCardScanResultHubMethod, dataTransferObject);
                    Logger.Info("Broadcasted NFC card scan to all subscribed consumers: {0}", dataTransferObject.Dump());
                }
                catch (Exception exception)
                {
                    Logger.Error(exception, "Failed to broadcast {0}", data?.Dump());
                }
            }
        }
    }
}
