/*
 * Specializes the DirectConnect channel for the GATWriter5250 device type. Opening sends a
 * quick-init request with a master key built from the settings. Only if that leaves the channel
 * opened does it set the license key, auto-scan mode and auto-scan interval properties and then
 * read the reader's properties back. Locker info is written with the Legic write request. The
 * response handler stores locker read and write results in fields before releasing the waiting
 * request, so the caller reads them once Send returns.
 */
using System.Collections.Generic;
using DeviceIntegrator.Infrastructure.Wrappers;
using DeviceIntegrator.Devices.CardReader.Gantner.Dto;
using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response;
using DeviceIntegrator.Devices.Protocols.Gantner.Enums;
using Quaratro.Common;

namespace DeviceIntegrator.Devices.CardReader.Gantner.Channels.DirectConnect
{
	public class Gantner5250BDirectConnectChannel : GantnerDirectConnectChannel
	{
		public Gantner5250BDirectConnectChannel(
			ITime time,
			IGantnerCardReaderSettings gantnerCardReaderSettings,
			IEndDateSynchronizer endDateSynchronizer,
			ILockerNumber lockerNumber,
			IDirectConnectServiceController directConnectServiceController,
			IApplicationExitCancellationTokenManager applicationExitsCancellationTokenManager,
			bool silentMode)
			: base(time, gantnerCardReaderSettings, ManagedDeviceType.GATWriter5250, endDateSynchronizer,
				lockerNumber, directConnectServiceController, applicationExitsCancellationTokenManager, silentMode)
		{
		}

		public override bool OpenDevice()
		{
			// Without a login nothing is sent, false is returned and _openWaiter is not set.
			if (_isLoggedIn)
			{
				var prms = new Dictionary<string, object>
				{
					{"deviceId", _deviceId},
					{"deviceType", _deviceType.ToString()},
					{"sendNotificationsToAllAdapters", false}
				};
				var masterKey = _gantnerCardReaderSettings.Fid + _gantnerCardReaderSettings.SubFid;
				prms.Add("masterKey", masterKey);

				// _isOpened is read right after this Send. No case in this class's
				// OnCommandReceived sets it, so its value comes from the base channel's handling.
				Send("DC_QuickInitCardWriterDeviceRequest", prms);
				if (_isOpened)
				{
					prms = new Dictionary<string, object> { { "propertyName", "LicenseKey" }, { "value", _gantnerCardReaderSettings.FidKey } };
					Send("CR_SetCardReaderPropertyRequest", prms);

					prms.Clear();
					prms = new Dictionary<string, object> { { "propertyName", "AutoScanMode" }, { "value", 1 } };
					Send("CR_SetCardReaderPropertyRequest", prms);

					prms.Clear();
					prms = new Dictionary<string, object> { { "propertyName", "AutoScanInterval" }, { "value", _gantnerCardReaderSettings.ReaderTimeout } };
					Send("CR_SetCardReaderPropertyRequest", prms);

					Send("CR_GetCardReaderPropertiesRequest");
				}
				// Set whether or not opening succeeded, so anything waiting on the open attempt is
				// released either way. OnOpened runs only on success.
				_openWaiter.Set();

				if (_isOpened)
					OnOpened();

				return _isOpened;
			}

			return false;
		}

		public override bool WriteLockerInfo(LockerInfo li)
		{
			var prms = new Dictionary<string, object> {{"lockerInfo", li}};
			// Reset before sending so that a true left over from an earlier write cannot be
			// returned for this one.
			_lockerInfoWritten = false;
			Send("CR_WriteLockerInfoLegicRequest", prms);
		
			// Relies on Send blocking until the response handler has set _lockerInfoWritten; after
			// a timeout this stays false.
			return _lockerInfoWritten;
		}

		protected override void OnCommandReceived(CommandResponse response)
		{
			// The base handles its own captions first; the cases below only add locker read and
			// write handling.
			base.OnCommandReceived(response);

			switch (response.Caption)
			{
				case "CR_GetLockerInfoResponse":
					// Only a successful response with at least one parameter is parsed, and every
					// other response clears _lockerInfo to null. Unlike the 6000F's Mifare
					// variant, this Legic info also carries BatteryStatus.
					if (response.RequestStatus.Successful && response.Parameters.Count > 0)
						_lockerInfo = new LegicLockerInfo()
						{
							BatteryStatus = System.Convert.ToInt16(response.Parameters["BatteryStatus"]),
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

					// Signalled after _lockerInfo is assigned, so the released thread sees the new
					// value.
					SignalWaiter(response.RequestId.ToString());
					break;
				case "CR_WriteLockerInfoLegicResponse":
					// Counts as written only when the request succeeded and the Result parameter
					// converts to true.
					_lockerInfoWritten = response.RequestStatus.Successful && System.Convert.ToBoolean(response.Parameters["Result"]);
					SignalWaiter(response.RequestId.ToString());
					break;
			}
		}
	}
}
