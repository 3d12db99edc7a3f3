/*
 * Carries the data for assigning a card to a locker for a user. It is immutable once constructed,
 * and the two constructors differ in how many fields they fill.
 */
namespace DeviceIntegrator.Devices.AccessServer;

using System;

public class AssignCardDto
{
    public string CardNumber { get; private set; }

    public long LockerId { get; private set; }

    public long UserId { get; private set; }

    public long RoomId { get; private set; }

    public string LockerNumber { get; private set; }

    public string? GroupId { get; private set; }

    public DateTime StartDate { get; private set; }

    public DateTime EndDate { get; private set; }

    /// <summary>
    /// Leaves RoomId at 0, GroupId null, and StartDate and EndDate at default(DateTime).
    /// </summary>
    public AssignCardDto(string cardNumber, long lockerId, long userId, string lockerNumber)
    {
        LockerNumber = lockerNumber;
        UserId = userId;
        LockerId = lockerId;
        CardNumber = cardNumber;
    }

    /// <summary>
    /// Fills every property, including the room, group, and validity window.
    /// </summary>
    public AssignCardDto(string cardNumber, long lockerId, long userId, long roomId, string lockerNumber, string groupId, DateTime startDate, DateTime endDate)
    {
        EndDate = endDate;
        StartDate = startDate;
        GroupId = groupId;
        LockerNumber = lockerNumber;
        RoomId = roomId;
        UserId = userId;
        LockerId = lockerId;
        CardNumber = cardNumber;
    }
}
