/*
 * Writes locker data straight to a card through a Gantner channel. Initialize builds that channel
 * from a freshly resolved channel factory and card reader, using the DirectConnect channel type.
 * Only AssignCardEx and DetachCard use the channel, and both need Initialize to have set it first.
 * The other operations only log or return empty results. Dispose just drops the channel reference.
 */
using System;
using Quaratro.Common.Devices;
using DeviceIntegrator.Devices.CardReader.Gantner;
using DeviceIntegrator.Devices.CardReader.Gantner.Channels;
using DeviceIntegrator.Devices.CardReader.Gantner.Dto;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using NLog;

namespace DeviceIntegrator.Devices.Lockers.Gantner
{

	[Device(DeviceKind.LockerManager, "GatDirectConnectLockerManager", "DirectConnect locker manager", typeof(ILockerManagerSettings))]
	public class GatDirectConnectLockerManager : BaseLockerManager
	{
		#region Fields

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Kept as factories so that each Initialize call resolves a new channel factory and card
		/// reader.
		/// </summary>
		private readonly Func<IGantnerChannelFactory> _channelFactory;
		private readonly Func<IGantnerCardReader> _gantnerCardReader;

		private IGantnerChannel _channel;

		#endregion Fields

		#region Constructor

		public GatDirectConnectLockerManager(Func<IGantnerChannelFactory> channelFactory, Func<IGantnerCardReader> gantnerCardReader, ILockerManagerSettings lockerManagerSettings)
		{
			_channelFactory = channelFactory;
			_gantnerCardReader = gantnerCardReader;
		}

		#endregion Constructor

		#region ILockerManager Members

		public override void AssignCard(string cardNumber, long lockerId)
		{
			Logger.Info($"{nameof(GatDirectConnectLockerManager)}.{nameof(AssignCard)}:: Empty implementation.");
		}

		/// <summary>
		/// Reads the card's current locker info, advances its index, sets the validity dates and
		/// locker one, then writes the info back. The method always returns null.
		/// </summary>
		public override long? AssignCardEx(AssignCardDto assignCardDto)
		{
			Logger.Info("GatDirectConnectLockerManager.AssignCardEx:: Trying to assign the card {0} to the personal locker ID {1}.", assignCardDto.CardNumber, assignCardDto.LockerId);

			var lockerInfo = _channel.GetLockerInfo() as MifareLockerInfo;
			if (lockerInfo == null)
			{
				throw new DeviceException("1");
			}

			// The index wraps around: 250 becomes 251, and 251 becomes 0.
			if (lockerInfo.Index > 250)
			{
				lockerInfo.Index = 0;
			}
			else
			{
				lockerInfo.Index++;
			}
			lockerInfo.ValidFrom = assignCardDto.StartDate;
			lockerInfo.ExpiryDate = assignCardDto.EndDate;
			lockerInfo.LockerOneInUse = true;
			// A null locker number converts to 0. Non-numeric text throws FormatException, and
			// values above 65535 throw OverflowException.
			lockerInfo.LockerOneNumber = Convert.ToUInt16(assignCardDto.LockerNumber);

			_channel.WriteLockerInfo(lockerInfo);

			return null;
		}

		public override void DetachCard(string cardNumber, LockerDto locker)
		{
			Logger.Info("GatDirectConnectLockerManager.DetachCard:: Trying to detach the card {0} from the personal locker ID {1}.", cardNumber, locker.LockerId);

			_channel.ClearLockerNumber();
		}

		public override LockerDto[] GetUsedLockers()
		{
			return new LockerDto[] { };
		}

		public override LockerDto GetLockerInfoByLockerNumber(string lockerNumber)
		{
			Logger.Info($"{nameof(GatDirectConnectLockerManager)}.{nameof(GetLockerInfoByLockerNumber)}:: Empty implementation.");
			return null;
		}

		#endregion ILockerManager Members

		#region IDevice Members

		public override bool Initialize()
		{
			Logger.Info("{0}.InnerInitialize:: Initializing the device.", LockerManagerImplementationName);

			try
			{
				_channel = _channelFactory().GetGATChannelInstance(_gantnerCardReader(), ChannelType.DirectConnect, null);

				// Succeeds only if the channel exists and reports itself active. An inactive
				// channel is still kept in _channel.
				return _channel != null && _channel.IsActive;
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "{0}.InnerInitialize:: Failed to initialize the device! {1}", LockerManagerImplementationName, ex.Message);
				return false;
			}
		}

		public override void Dispose()
		{
			_channel = null;
		}

		#endregion IDevice Members
	}
}
