/*
 * Immutable data carrier for assigning a card to a locker: all values arrive through one of two
 * constructors and the setters are private. The short constructor leaves RoomId at 0 and GroupId
 * at null. Both constructors turn a missing start or end date into DateTime.MinValue, so readers
 * must treat MinValue as "no date".
 */
using System;

namespace DeviceIntegrator.Devices.Lockers
{
    public class AssignCardDto
    {
        public string CardNumber { get; private set; }

        public long LockerId { get; private set; }

        public long UserId { get; private set; }

        public string UserFirstName { get; private set; }

        public string UserLastName { get; private set; }

        public long RoomId { get; private set; }

        public string LockerNumber { get; private set; }

        public string GroupId { get; private set; }

        public DateTime StartDate { get; private set; }

        public DateTime EndDate { get; private set; }

        /// <summary>
        /// Used when room and group are not known, so RoomId stays 0 and GroupId stays null after
        /// construction.
        /// </summary>
        public AssignCardDto(string cardNumber, long lockerId, long userId, string userFirstName,  string userLastName, string lockerNumber, DateTime? startDate = null, DateTime? endDate = null)
        {
            // A null end date becomes DateTime.MinValue, because EndDate is a non-nullable
            // DateTime.
            EndDate = endDate ?? DateTime.MinValue;
            StartDate = startDate ?? DateTime.MinValue;
            LockerNumber = lockerNumber;
            UserId = userId;
            LockerId = lockerId;
            CardNumber = cardNumber;
            UserFirstName = userFirstName;
            UserLastName = userLastName;
        }

        /// <summary>
        /// Sets every property. Unlike the shorter constructor, it has no default for the dates, so
        /// callers must pass them, even if they are null.
        /// </summary>
        public AssignCardDto(string cardNumber, long lockerId, long userId, string userFirstName,  string userLastName,long roomId, string lockerNumber, string groupId, DateTime? startDate, DateTime?endDate)
        {
            EndDate = endDate ?? DateTime.MinValue;
            StartDate = startDate ?? DateTime.MinValue;
            GroupId = groupId;
            LockerNumber = lockerNumber;
            RoomId = roomId;
            UserId = userId;
            LockerId = lockerId;
            CardNumber = cardNumber;
            UserFirstName = userFirstName;
            UserLastName = userLastName;
        }
    }
}
