/*
 * Carries out locker operations by delegating each one to a TCP/IP locker protocol, taken from a
 * factory or, when the factory returns null, a new GatLockXmlProtocol. Initialize parses the GAT
 * settings, an "address:port" string plus start and end frame bytes, into a private
 * LockerConfiguration. It then passes those values to the protocol's Initialize, with the fixed
 * string "GAT" as the last argument. The protocol receives its endpoint only in that call. Dispose
 * hands the shutdown on to the protocol.
 */
using System;
using System.Net;
using Quaratro.Common.Devices;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.Lockers.Gantner.Protocol;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using NLog;

namespace DeviceIntegrator.Devices.Lockers.Gantner
{
	[Device(DeviceKind.LockerManager, "GantnerLockerManager", "GAT locker manager", typeof(ILockerManagerSettings), typeof(ILockerManagerGatSettings))]
	public class GantnerLockerManager : BaseLockerManager
	{
		#region Fields

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private readonly ILockerManagerGatSettings _lockerManagerGatSettings;
		/// <summary>
		/// Created once in the constructor and used by every operation. Dispose disposes it.
		/// </summary>
		private readonly ITcpIpLockerProtocol _protocol;

		#endregion

		#region Contructor

		public GantnerLockerManager(ILockerProtocolFactory factory, ILockerManagerGatSettings lockerManagerGatSettings)
		{
			_lockerManagerGatSettings = lockerManagerGatSettings;
			// A null result from the factory is replaced by the XML protocol, so _protocol is
			// never null after construction.
			_protocol = factory.Create() ?? new GatLockXmlProtocol();
		}

		#endregion

		#region ILockerManager Members

		/// <summary>
		/// Each locker operation below logs and then forwards to the protocol unchanged. Results
		/// and exceptions from the protocol reach the caller as they are.
		/// </summary>
		public override void AssignCard(string cardNumber, long lockerId)
		{
			Logger.Info("{0}.AssignCard >> IGantnerProtocol.AssignCard", LockerManagerImplementationName);
			_protocol.AssignCard(cardNumber, lockerId);
		}

		public override long? AssignCardEx(AssignCardDto assignCardDto)
		{
			Logger.Info("{0}.AssignCardEx >> IGantnerProtocol.AssignCardEx", LockerManagerImplementationName);
			return _protocol.AssignCardEx(assignCardDto);
		}

		public override void DetachCard(string cardNumber, LockerDto locker)
		{
			Logger.Info("{0}.DetachCard >> IGantnerProtocol.DetachCard", LockerManagerImplementationName);
			_protocol.DetachCard(cardNumber, locker);
		}

		public override LockerDto[] GetUsedLockers()
		{
			Logger.Info("{0}.GetUsedLockers >> IGantnerProtocol.GetUsedLockers", LockerManagerImplementationName);
			return _protocol.GetUsedLockers();
		}

		public override LockerDto GetLockerInfoByLockerNumber(string lockerNumber)
		{
			Logger.Info("{0}.GetLockerInfoByLockerNumber >> IGantnerProtocol.GetLockerInfoByLockerNumber", LockerManagerImplementationName);
			return _protocol.GetLockerInfoByLockerNumber(lockerNumber);
		}

		#endregion ILockerManager Members

		#region IDevice Members

		public override void Dispose()
		{
			Logger.Info("{0}.InnerDispose:: Closing the device.", LockerManagerImplementationName);
			_protocol.Dispose();
			Logger.Info("{0}.InnerDispose:: Device has been closed.", LockerManagerImplementationName);
		}

		/// <summary>
		/// Returns false if the configuration is invalid or if anything throws, including the
		/// protocol's own Initialize. Failures are logged, not rethrown.
		/// </summary>
		public override bool Initialize()
		{
			Logger.Info("{0}.InnerInitialize:: Initializing the device.", LockerManagerImplementationName);

			try
			{
				LockerConfiguration lockerConfiguration;
				// TryParseConfiguration has already logged the specific reason for the failure.
				if (!TryParseConfiguration(_lockerManagerGatSettings, out lockerConfiguration)) return false;

				_protocol.Initialize(lockerConfiguration.Address, lockerConfiguration.Port, lockerConfiguration.StartFrame, lockerConfiguration.EndFrame, "GAT");
				// The frame bytes are logged as two hex digits, so a start frame of 2 shows as
				// "02".
				Logger.Info("{0}.InnerInitialize:: The device has been initialized with {1}.", LockerManagerImplementationName, new { Protocol = _protocol.GetType().Name, Address = lockerConfiguration.Address.ToString(), Port = lockerConfiguration.Port, StartCharacter = lockerConfiguration.StartFrame.ToString("X2"), EndCharacter = lockerConfiguration.EndFrame.ToString("X2")}.Dump());

				return true;
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "{0}.InnerInitialize:: Failed to initialize the device!", LockerManagerImplementationName);
				return false;
			}
		}

		private bool TryParseConfiguration(ILockerManagerGatSettings settings, out LockerConfiguration lockerConfiguration)
		{
			var lockersConfiguration = settings?.Address;
			try
			{
				if (string.IsNullOrWhiteSpace(lockersConfiguration))
				{
					Logger.Error("{0}.InnerInitialize:: Invalid configuration - empty locker manager GAT address", LockerManagerImplementationName);
					lockerConfiguration = default;
					return false;
				}

				// Exactly one colon is required, so an address such as "::1:8236", which contains
				// several colons, is rejected here.
				var addressPortRaw = lockersConfiguration.Split(':');
				if (addressPortRaw.Length != 2)
				{
					Logger.Error("{0}.InnerInitialize:: Invalid configuration - missing port in the locker manager GAT address ({1}). Expected eg. 127.0.0.1:8236", LockerManagerImplementationName, lockersConfiguration);
					lockerConfiguration = default;
					return false;
				}

				var lockerManagerGatAddress = addressPortRaw[0];
				var lockerManagerGatPort = addressPortRaw[1];

				IPAddress ipAddress;
				if (!IPAddress.TryParse(lockerManagerGatAddress, out ipAddress))
				{
					Logger.Error("{0}.InnerInitialize:: Failed to convert '{1}' to IP address.", LockerManagerImplementationName, lockerManagerGatAddress);
					lockerConfiguration = default;
					return false;
				}

				int port;
				if (!int.TryParse(lockerManagerGatPort, out port))
				{
					Logger.Error("{0}.InnerInitialize:: Failed to convert '{1}' to port number", LockerManagerImplementationName, lockerManagerGatPort);
					lockerConfiguration = default;
					return false;
				}

				byte startFrame;
				// The frames are parsed as decimal text, so "10" becomes 0x0A. A value such as
				// "256" fails because it does not fit in a byte.
				if (!byte.TryParse(settings.StartFrame, out startFrame))
				{
					Logger.Error("{0}.InnerInitialize:: Failed to convert start frame '{1}' to byte", LockerManagerImplementationName, settings.StartFrame);
					lockerConfiguration = default;
					return false;
				}

				byte endFrame;
				if (!byte.TryParse(settings.EndFrame, out endFrame))
				{
					Logger.Error("{0}.InnerInitialize:: Failed to convert end frame '{1}' to byte", LockerManagerImplementationName, settings.EndFrame);
					lockerConfiguration = default;
					return false;
				}

				lockerConfiguration = new LockerConfiguration(ipAddress, port, startFrame, endFrame);

				return true;
			}
			catch (Exception e)
			{
				Logger.Error(e, "{0}.InnerInitialize:: Exception occurred on parsing configuration ({1}).", LockerManagerImplementationName, lockersConfiguration);
				lockerConfiguration = default;
				return false;
			}
		}

		/// <summary>
		/// An immutable carrier that moves the parsed endpoint and frame bytes from
		/// TryParseConfiguration to Initialize.
		/// </summary>
		private struct LockerConfiguration
		{
			public LockerConfiguration(IPAddress address, int port, byte startFrame, byte endFrame)
			{
				Address = address;
				Port = port;
				StartFrame = startFrame;
				EndFrame = endFrame;
			}

			public IPAddress Address { get; }
			public int Port { get; }
			public byte StartFrame { get; }
			public byte EndFrame { get; }
		}


		#endregion IDevice Members
	}
}
