/*
 * Drives a Gantner reader through a channel built by the factory. Initialize creates and opens the
 * channel, subscribes to its Opened and CardDetected events and turns on automatic scanning. Each
 * detected card passes a repeat-scan filter, has its locker number read while auto-scan is paused,
 * and is broadcast to every hub client through Push. The other members forward card reads and
 * writes to the channel and give sound and light feedback. The channel field is null until
 * Initialize and again after Dispose, so every member that uses the channel needs Initialize to
 * have run first.
 */
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.CardReader.Gantner.Channels;
using DeviceIntegrator.Devices.CardReader.Gantner.Dto;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using System;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using DeviceIntegrator.Devices.CardReader.Common;
using System.Linq;
using NLog;

namespace DeviceIntegrator.Devices.CardReader.Gantner
{
	public abstract class GantnerCardReader : BaseCardReader, IGantnerCardReader
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private IGantnerChannel _gatChannel;
		private readonly IGantnerCardReaderSettings _gantnerCardReaderSettings;
		protected readonly IGantnerChannelFactory _channelFactory;

		/// <summary>
		/// Local wall-clock time used by the repeat-scan filter.
		/// </summary>
		private static DateTime CurrentTime => DateTime.Now;

		/// <summary>
		/// Starts at construction time and is refreshed on every scan, ignored repeats included, so
		/// it marks the latest sighting of a card.
		/// </summary>
		protected DateTime _lastScanTime = CurrentTime;
		/// <summary>
		/// Starts empty, so a first card with a non-blank number is never taken as a repeat.
		/// </summary>
		protected string _lastScannedCard = string.Empty;

		protected GantnerCardReader(
			IGantnerCardReaderSettings gantnerCardReaderSettings,
			IHubContext hubContext,
			IGantnerChannelFactory channelFactory) : base(hubContext)
		{
			_gantnerCardReaderSettings = gantnerCardReaderSettings;
			_channelFactory = channelFactory;
		}

		/// <summary>
		/// Null before Initialize and after Dispose.
		/// </summary>
		public IGantnerChannel Channel => _gatChannel;

		public override bool Initialize()
		{
			try
			{
				// Handlers are attached before Init and OpenDevice so that events raised while
				// opening are not missed.
				_gatChannel = _channelFactory.CreateGATChannelInstance(
					this,
					ChannelType.DirectConnect,
					_gantnerCardReaderSettings.IsInSilentMode);

				_gatChannel.Opened += GatChannelOpened;
				_gatChannel.CardDetected += GatChannelCardDetected;

				_gatChannel.Init();

				// Only a successful open starts auto-scan and returns true. Every failure path
				// returns false, and the error code is logged only when it is non-blank. A channel
				// that fails to open stays assigned, so Dispose still closes and releases it.
				if (_gatChannel.OpenDevice())
				{
                    _gatChannel.EnableAutoScan();
                    Logger.Info("Initializing Gantner card reader completed");
					return true;
				}

				var lastErrorCode = _gatChannel.GetLastErrorCode();

				if (string.IsNullOrWhiteSpace(lastErrorCode) == false)
				{
					Logger.Error("Error opening reader ({0})", lastErrorCode);
					return false;
				}
				return false;
			}
			catch (Exception ex)
			{
				// Exceptions from the factory or the channel are logged together with the settings
				// dump instead of being thrown.
				Logger.Error(ex, "An error ocurred during Gantner card reader initialization {0}", _gantnerCardReaderSettings.DumpInterface());
				return false;
			}
		}

		public override void Dispose()
		{
			// Makes a repeated Dispose, or a Dispose without Initialize, a no-op.
			if (_gatChannel == null)
				return;

			// The device is closed before the handlers are detached and the channel disposed. The
			// field is cleared last so the null guard holds afterwards.
			_gatChannel.CloseDevice();
			_gatChannel.CardDetected -= GatChannelCardDetected;
			_gatChannel.Opened -= GatChannelOpened;
			_gatChannel.Dispose();
			_gatChannel = null;
		}

		public override void DoOnCardScan(bool isSuccess)
		{
			// Success gives a 300 beep and a 900 green light. Failure plays both reject patterns,
			// each copied to an array.
			if (isSuccess)
			{
				Beep(300);
				LedGreen(900);
			}
			else
			{
				this.SignalEx(SignalDefinition.RejectSignalBeep.ToArray());
				this.SignalEx(SignalDefinition.RejectSignalLight.ToArray());
            }
		}

		private void SignalEx(SignalParameter[] pattern)
		{
			_gatChannel.SignalAsync(pattern);
        }

		private void LedRed(int time)
		{
			_gatChannel.SignalAsync(new[] { new SignalParameter() { SignalType = SignalType.RedLight, Time = time } });
		}

		private void LedGreen(int time)
		{
			_gatChannel.SignalAsync(new[] { new SignalParameter() { SignalType = SignalType.GreenLight, Time = time } });
		}

		private void Beep(int time)
		{
			_gatChannel.SignalAsync(new[] { new SignalParameter() { SignalType = SignalType.Beep, Time = time } });
		}

		/// <summary>
		/// On any write failure the reader shows red for 1000 and beeps for 200, then the original
		/// exception is rethrown unchanged.
		/// </summary>
		public void WriteEndDate(DateTime endDate)
		{
			try
			{
				_gatChannel.WriteEndDate(endDate);
			}
			catch (Exception)
			{
				LedRed(1000);
				Beep(200);
				throw;
			}
		}

		public void ClearLockerNumber()
		{
			_gatChannel.ClearLockerNumber();
		}

		public bool WriteLockerInfo(LockerInfo lockerInformation)
		{
			return _gatChannel.WriteLockerInfo(lockerInformation);
		}

		/// <summary>
		/// Returns the channel's last error description, not its code, and an empty string if
		/// reading it throws.
		/// </summary>
		public string GetLastErrorCode()
		{
			try
			{
				return _gatChannel.GetLastErrorDescription();

			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Failed to get last error code");
				return string.Empty;
			}
		}

		public LockerInfo ReadLockerInformation()
		{
			return ReadLockerInformationInternal();
		}

		public string GetCardNumber()
		{
			Logger.Info("Get card number ...");
			var cardNumber = _gatChannel.GetCardUniqueNumber();
			Logger.Info("Card number to check {0}", cardNumber ?? "-");
			return cardNumber;
		}

		/// <summary>
		/// Reads the card at most twice. A null result is retried only when the channel reports a
		/// non-blank error, which is logged and cleared first. A blank error or a second null
		/// throws.
		/// </summary>
		private LockerInfo ReadLockerInformationInternal()
		{
			var lockerInformation = _gatChannel.GetLockerInfo();

			if (lockerInformation != null)
			{
				return lockerInformation;
			}

			var lastErrorDescription = _gatChannel.GetLastErrorDescription();

			if (string.IsNullOrWhiteSpace(lastErrorDescription) == true)
			{
				throw new Exception("Error reading card information. Please try again!");
			}

			Logger.Warn("GAT channel last error: {0}", lastErrorDescription);
			_gatChannel.ClearLastErrorCode();

			lockerInformation = _gatChannel.GetLockerInfo();

			if (lockerInformation == null)
			{
				throw new Exception("Error reading card information. Please try again!");
			}

			return lockerInformation;
		}

		/// <summary>
		/// Expects a string array with the unique card number at index 0 and the locker number at
		/// index 1. A wrong type or a short array is caught and logged, not thrown.
		/// </summary>
		public override void Push(object data)
		{
			using (LoggingManager.SetActionScope("Broadcast"))
            {
	            try
	            {
		            var cardData = (string[])data;
		            // These property names are what hub clients receive, so renaming them changes
		            // the payload.
		            var returnObject = new { cardUniquenNumber = cardData[0], cardNumber = cardData[1] };
		            _hubContext.Clients.All.SendAsync(SendCardScanResultHubMethod, returnObject);
		            Logger.Info("Broadcasted card scan to all subscribed consumers: {0}", returnObject.Dump());
	            }
	            catch (Exception ex)
	            {
		            Logger.Error(ex, "Failed to broadcast {0}", data?.Dump());
                }
            }
		}

		/// <summary>
		/// A short green light and beep acknowledge the open. Exceptions are logged so they do not
		/// reach the channel that raised the event.
		/// </summary>
		private void GatChannelOpened()
		{
			try
			{
				LedGreen(200);
				Beep(200);
			}
			catch (Exception e)
			{
				Logger.Error(e, "An error occurred on opening the channel.");
			}
		}

		private void GatChannelCardDetected(ChannelCardDetectedEventArgs eventArgs)
		{
			using (LoggingManager.SetActionScope($"CardDetected::{eventArgs?.CardUniqueNumber}"))
            {
	            try
	            {
		            // The same card within twice the auto-scan interval is ignored. With an
		            // interval of 500 the window is 1000. A card held on the reader and re-read
		            // every 500 therefore stays ignored, because each ignored read pushes
		            // _lastScanTime forward.
		            if (_lastScannedCard == eventArgs.CardUniqueNumber
		                && CurrentTime.Subtract(_lastScanTime).TotalMilliseconds < 2 * _gatChannel.AutoScanInterval)
		            {
			            Logger.Debug(
				            "Same barcode scanned ({0}) in less ten {1}ms, ignoring.",
				            eventArgs.CardUniqueNumber, 2 * _gatChannel.AutoScanInterval);
			            _lastScanTime = CurrentTime;
			            return;
		            }

		            Logger.Debug(
			            "New card detected {0}, getting the locker number..",
			            new { cardUniqueNumber = eventArgs.CardUniqueNumber, cardNumber = eventArgs.CardMemberNumber }.Dump());
		            try
		            {
			            // Auto-scan is paused while the locker number is read and pushed. The
			            // finally turns it back on even if either step throws.
			            _gatChannel.DisableAutoScan();
			            var lockerNumber = GetLockerNumberOrDefault(eventArgs?.CardUniqueNumber);
			            Push(new[] { eventArgs.CardUniqueNumber, lockerNumber });
		            }
		            finally
		            {
			            _gatChannel.EnableAutoScan();
		            }

		            // The card is recorded as last scanned only after the push path completes. If
		            // pausing or resuming auto-scan throws, the outer catch logs it and this state
		            // stays unchanged.
		            _lastScanTime = CurrentTime;
		            _lastScannedCard = eventArgs.CardUniqueNumber;
	            }
	            catch (Exception e)
	            {
		            Logger.Error(e, "An error occurred on handling detected card.");
	            }
            }
		}

		/// <summary>
		/// Never throws. A blank card number or a failing channel read gives an empty string, so
		/// the scan is still broadcast, only with an empty locker number.
		/// </summary>
		private string GetLockerNumberOrDefault(string cardUniqueNumber)
		{
			if (string.IsNullOrWhiteSpace(cardUniqueNumber))
			{
				Logger.Debug("Unable to get locker number for empty card unique number");
				return string.Empty;
			}

			try
			{
				return _gatChannel.GetLockerNumber(cardUniqueNumber);
			}
			catch (Exception e)
			{
				Logger.Error(e, "An error occurred on getting locker number assigend to card {0}.", cardUniqueNumber);
			}

			return string.Empty;
		}
	}
}
