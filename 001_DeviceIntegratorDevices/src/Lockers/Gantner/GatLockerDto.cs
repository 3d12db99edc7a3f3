/*
 * Extends LockerDto with the locker controller, group and record identifiers and the group name.
 */
using System;

namespace DeviceIntegrator.Devices.Lockers.Gantner
{
	public class GatLockerDto : LockerDto
	{
		public Guid LockerControllerId { get; set; }
		public Guid LockerGroupId { get; set; }
		public string LockerGroupName { get; set; }
		public Guid RecordId { get; set; }
	}
}
