/*
 * Specializes the DirectConnect channel for the GATWriter6000F device type. Opening first tries a
 * plain open request. Only if that leaves the device unopened does it send a quick-init with the
 * device type, notifications to all adapters, auto-scan on and an optional locker segment block.
 * It then sets the master key if one is configured, sets the auto-scan interval and reads the
 * properties back. Locker info is written with the Mifare write request. The response handler adds
 * an open-device case to the locker read and write cases, storing each result before signalling
 * the request's waiter.
 */
using System.Collections.Generic;
using DeviceIntegrator.Infrastructure.Wrappers;
using DeviceIntegrator.Devices.CardReader.Gantner.Dto;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response;
using DeviceIntegrator.Devices.Protocols.Gantner.Enums;
using Quaratro.Common;

namespace DeviceIntegrator.Devices.CardReader.Gantner.Channels.DirectConnect
{
	public class Gantner6000FDirectConnectChannel : GantnerDirectConnectChannel
	{
		public Gantner6000FDirectConnectChannel(
			ITime time, 
			IGantnerCardReaderSettings gantnerCardReaderSettings, 
			IEndDateSynchronizer endDateSynchronizer,
			ILockerNumber lockerNumber, 
			IDirectConnectServiceController directConnectServiceController,
			IApplicationExitCancellationTokenManager applicationExitCancellationTokenManager, bool silentMode) 
			: base(time, gantnerCardReaderSettings, ManagedDeviceType.GATWriter6000F, endDateSynchronizer, lockerNumber, directConnectServiceController, applicationExitCancellationTokenManager, silentMode)
		{
		}

		public override bool OpenDevice()
		{
			if (_isLoggedIn)
			{
				var prms = new Dictionary<string, object> { { "deviceId", _deviceId } };
				// The CR_OpenDeviceResponse case below sets _isOpened, so a successful plain open
				// skips the whole quick-init branch.
				Send("CR_OpenDeviceRequest", prms);
				if (!_isOpened)
				{
					// The same dictionary, still holding deviceId, is extended into the quick-init
					// parameters.
					prms.Add("deviceType", _deviceType.ToString());
					prms.Add("sendNotificationsToAllAdapters", true);
					// The setting is parsed as an int, so "3" sends block 3. Blank or whitespace
					// omits the key, and non-numeric text makes int.Parse throw a FormatException
					// out of OpenDevice.
					if (!string.IsNullOrWhiteSpace(_gantnerCardReaderSettings.LockerSegment))
						prms.Add("lockerSegmentBlock", int.Parse(_gantnerCardReaderSettings.LockerSegment));
					prms.Add("autoScan", true);
					Send("DC_QuickInitCardWriterDeviceRequest", prms);

					if (_isOpened)
					{
						// MasterKey is sent only for a non-empty FidKey. The 5250B channel instead
						// always sends FidKey as LicenseKey.
						if (!string.IsNullOrEmpty(_gantnerCardReaderSettings.FidKey))
						{
							prms = new Dictionary<string, object> { { "propertyName", "MasterKey" }, { "value", _gantnerCardReaderSettings.FidKey } };
							Send("CR_SetCardReaderPropertyRequest", prms);
						}

						prms.Clear();
						prms = new Dictionary<string, object>
						{
							{ "propertyName", "AutoScanInterval" },
							{ "value", _gantnerCardReaderSettings.ReaderTimeout }
						};
						Send("CR_SetCardReaderPropertyRequest", prms);

						Send("CR_GetCardReaderPropertiesRequest");
					}
				}

				// Set even when opening failed, so waiters on the open attempt are always released
				// after a login.
				_openWaiter.Set();

				if (_isOpened)
					OnOpened();

				return _isOpened;
			}
			else
				return false;
		}

		public override bool WriteLockerInfo(LockerInfo li)
		{
			var prms = new Dictionary<string, object> { { "lockerInfo", li } };
			// Reset so that only a response to this write can make the result true.
			_lockerInfoWritten = false;
				
			Send("CR_WriteLockerInfoMifareRequest", prms);

			return _lockerInfoWritten;
		}

		protected override void OnCommandReceived(CommandResponse response)
		{
			base.OnCommandReceived(response);

			switch (response.Caption)
			{
				case "CR_OpenDeviceResponse":
					// Open success is taken from the request status alone; no parameters are read.
					_isOpened = response.RequestStatus.Successful;
					SignalWaiter(response.RequestId.ToString());
					break;
				case "CR_GetLockerInfoResponse":
					// Parsed only for a successful response with at least one parameter, otherwise
					// cleared to null. Unlike the 5250B's Legic variant, there is no
					// BatteryStatus.
					if (response.RequestStatus.Successful && response.Parameters.Count > 0)
						_lockerInfo = new MifareLockerInfo()
						{
							CRCInvalid = System.Convert.ToBoolean(response.Parameters["CRCInvalid"]),
							ExpiryDate = System.Convert.ToDateTime(response.Parameters["ExpiryDate"]),
							LockerOneInUse = System.Convert.ToBoolean(response.Parameters["LockerOneInUse"]),
							LockerOneNumber = System.Convert.ToUInt16(response.Parameters["LockerOneNumber"]),
							LockerTwoInUse = System.Convert.ToBoolean(response.Parameters["LockerTwoInUse"]),
							LockerTwoNumber = System.Convert.ToUInt16(response.Parameters["LockerTwoNumber"]),
							SegmentCertificateEnabled = System.Convert.ToBoolean(response.Parameters["SegmentCertificateEnabled"])
						};
					else
						_lockerInfo = null;

					SignalWaiter(response.RequestId.ToString());
					break;
				case "CR_WriteLockerInfoMifareResponse":
					_lockerInfoWritten = response.RequestStatus.Successful && System.Convert.ToBoolean(response.Parameters["Result"]);
					// Signalled after _lockerInfoWritten is assigned, so WriteLockerInfo returns
					// this response's result.
					SignalWaiter(response.RequestId.ToString());
					break;
			}
		}
	}
}
