using System;
using System.Collections.Generic;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response.Relaxx
{
    /// <summary>
    /// Lockers stays null when the response has no "Lockers" property. The nested enums LockerMode
    /// and State take their numeric values from member order: LockerMode runs from Unknown 0 to
    /// DynamicLocker 5, and State from Unknown 0 to Conflict 7. Newtonsoft reads enums from numbers
    /// as well as names, so inserting or reordering members shifts every later value and misreads
    /// numeric data.
    /// </summary>
    public class GetLockersResponse : GenericResponseEx
    {
        #region Properties

        /// <summary>
        /// Gets or sets the lockers information.
        /// </summary>
        public ICollection<LockerInfo> Lockers { get; set; }
        #endregion
        
        /// <summary>
        /// One locker entry. Address is a byte, so 0 to 255, and MaxAllowedCards is Int16. Absent
        /// flags read as false, and an absent State or LockerMode reads as Unknown (0).
        /// AssignedPersonalAuthorizations holds untyped objects, which Newtonsoft fills with JSON
        /// token objects rather than a typed class.
        /// </summary>
        public class LockerInfo
        {
            #region Properties

            /// <summary>
            /// Gets or sets recordId.
            /// </summary>
            public Guid RecordId { get; set; }

            /// <summary>
            /// Gets or sets isDeleted.
            /// </summary>
            public bool IsDeleted { get; set; }

            /// <summary>
            /// Gets or sets slaveSerialNumber.
            /// </summary>
            public string SlaveSerialNumber { get; set; }

            /// <summary>
            /// Gets or sets address.
            /// </summary>
            public byte Address { get; set; }

            /// <summary>
            /// Gets or sets lockerControllerId.
            /// </summary>
            public Guid LockerControllerId { get; set; }

            /// <summary>
            /// Gets or sets lockerGroupId.
            /// </summary>
            public Guid LockerGroupId { get; set; }

            /// <summary>
            /// Gets or sets lockerGroupName.
            /// </summary>
            public string LockerGroupName { get; set; }

            /// <summary>
            /// Gets or sets number.
            /// </summary>
            public string Number { get; set; }

            /// <summary>
            /// Gets or sets state.
            /// </summary>
            public State State { get; set; }

            /// <summary>
            /// Gets or sets is free.
            /// </summary>
            public bool IsFreeLocker { get; set; }

            /// <summary>
            /// Gets or sets maxAllowedCards.
            /// </summary>
            public Int16 MaxAllowedCards { get; set; }

            /// <summary>
            /// Gets or sets assigned personal authorizations.
            /// </summary>
            public ICollection<Object> AssignedPersonalAuthorizations { get; set; }

            /// <summary>
            /// Gets or sets cardUidInUse.
            /// </summary>
            public string CardUIDInUse { get; set; }

            /// <summary>
            /// Gets or sets isExisting.
            /// </summary>
            public bool IsExisting { get; set; }

            /// <summary>
            /// Gets or sets lockerMode.
            /// </summary>
            public LockerMode LockerMode { get; set; }
            #endregion
        }
        
        #region Enums
        /// <summary>
        /// Locker Mode.
        /// </summary>
        public enum LockerMode : short
        {
            /// <summary>
            /// Unknown
            /// </summary>
            Unknown,

            /// <summary>
            /// Not Existing
            /// </summary>
            NotExisting,

            /// <summary>
            /// Free Locker
            /// </summary>
            FreeLocker,

            /// <summary>
            /// Personal Locker
            /// </summary>
            PersonalLocker,

            /// <summary>
            /// Reservable Locker
            /// </summary>
            ReservableLocker,

            /// <summary>
            /// Dynamic Locker
            /// </summary>
            DynamicLocker
        }

        /// <summary>
        /// Locker State.
        /// </summary>
        public enum State : short
        {
            /// <summary>
            /// Unknown
            /// </summary>
            Unknown,

            /// <summary>
            /// Disabled
            /// </summary>
            Disabled,

            /// <summary>
            /// Free
            /// </summary>
            Free,

            /// <summary>
            /// InUse
            /// </summary>
            InUse,

            /// <summary>
            /// Locked
            /// </summary>
            Locked,

            /// <summary>
            /// Alarmed
            /// </summary>
            Alarmed,

            /// <summary>
            /// Is used and expired
            /// </summary>
            InUseAndExpired,

            /// <summary>
            /// Conflict
            /// Locker is found in the occupied containers but it is not in the occupied lockers.
            /// </summary>
            Conflict
        }
        #endregion
    }
}
