/*
 * Registers a second locker manager under its own device name. It passes the protocol factory and
 * GAT settings straight to GantnerLockerManager and adds no behaviour of its own.
 */
using Quaratro.Common.Devices;
using DeviceIntegrator.Devices.Lockers.Gantner.Protocol;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;

namespace DeviceIntegrator.Devices.Lockers.Gantner
{
	[Device(DeviceKind.LockerManager, "GatRelaxxLockerManager", "GatRelaxx locker manager", typeof(ILockerManagerSettings), typeof(ILockerManagerGatSettings))]
	public class GatRelaxxLockerManager : GantnerLockerManager
	{
		#region Contructor

		public GatRelaxxLockerManager(ILockerProtocolFactory factory, ILockerManagerGatSettings lockerManagerGatSettings) : base(factory, lockerManagerGatSettings)
		{

		}

		#endregion Contructor
	}
}
