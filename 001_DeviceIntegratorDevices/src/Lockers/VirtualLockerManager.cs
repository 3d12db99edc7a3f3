/*
 * Keeps locker assignments in an in-memory list instead of talking to hardware. Assigning appends
 * an entry, detaching removes entries by locker id, and the queries project the entries into
 * LockerDto objects. Initialize always succeeds, and Dispose does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaratro.Common.Devices;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Devices.Lockers
{
    [VirtualDevice]
    [Device(DeviceKind.LockerManager, "VirtualLockerManager", "Virtual Locker Manager")]
	public class VirtualLockerManager : IVirtualDevice, ILockerManager
	{
		private readonly List<VirtualLocker> list = new List<VirtualLocker>();

		#region IDevice Members

		public void Dispose()
		{
		}

		public object DoAction(params object[] args)
		{
			return new object();
		}

		public bool Initialize()
		{
			return true;
		}

		#endregion

		#region ILockerManager Members

		/// <summary>
		/// Entries are never checked for duplicates, so assigning the same locker twice stores two
		/// entries.
		/// </summary>
		public void AssignCard(string cardNumber, long lockerId)
	    {
			list.Add(new VirtualLocker(lockerId, cardNumber, String.Empty));
	    }

        public Int64? AssignCardEx(AssignCardDto assignCardDto)
        {
            list.Add(new VirtualLocker(assignCardDto.LockerId, assignCardDto.CardNumber, assignCardDto.LockerNumber));
            return null;
        }

        /// <summary>
        /// Matches only on locker.LockerId and removes every entry with that id, duplicates
        /// included.
        /// </summary>
        public void DetachCard(string lockerNumber, LockerDto locker)
	    {
			list.RemoveAll(x => x.LockerId == locker.LockerId);
        }

	    public LockerDto GetLockerInfoByLockerNumber(string lockerNumber)
	    {
			// A null stored locker number compares as empty, and AssignCard stores String.Empty,
			// so passing "" finds those entries. The method returns the first match, or null if
			// there is none.
			return list.Where(x => (x.LockerNumber ?? String.Empty).Equals(lockerNumber))
				.Select(x => new LockerDto { CardNumber = x.CardNumber, UserId = GetUserId(x.CardNumber), LockerId = x.LockerId, LockerNumber = x.LockerNumber, AllowedForRent = true }).FirstOrDefault();

	    }

	    public LockerDto[] GetUsedLockers()
	    {
			// Locker numbers are not copied into these results.
			return list.Select(x => new LockerDto { CardNumber = x.CardNumber, UserId = GetUserId(x.CardNumber), LockerId = x.LockerId }).ToArray();
	    }

	    /// <summary>
	    /// Non-numeric or null card numbers give 0. For example, "12345" gives 12345 and "A1" gives
	    /// 0.
	    /// </summary>
	    private long GetUserId(string s)
	    {
		    long res;
		    long.TryParse(s, out res);
		    return res;
	    }

	    #endregion

		private class VirtualLocker
		{
			public VirtualLocker(long lockerId, string cardNumber, string lockerNumber)
		    {
			    LockerId = lockerId;
			    CardNumber = cardNumber;
			    LockerNumber = lockerNumber;
		    }

		    public long LockerId { get; private set; }
			public string CardNumber { get; private set; }
			public string LockerNumber { get; private set; }
		}
	}
}
