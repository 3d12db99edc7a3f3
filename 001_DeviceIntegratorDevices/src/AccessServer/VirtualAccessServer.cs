/*
 * Virtual access-server device that keeps locker assignments in an in-memory list. AssignCard
 * appends an entry, DetachCard removes entries, and GetUsedLockers projects the list into
 * LockerInfo values. Fingerprint enrollment returns an UndefinedError DTO carrying a message, even
 * though HasFingerprintEnrollmentConfiguration reports true. Initialize needs no setup, and
 * Dispose does nothing.
 */
namespace DeviceIntegrator.Devices.AccessServer;

using System;
using System.Collections.Generic;
using System.Linq;
using DeviceIntegrator.Devices.Biometric;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Devices;
using DeviceIntegrator.Devices.AccessServer.Remote;

[VirtualDevice]
[Device(Quaratro.Common.Devices.DeviceKind.AccessServer, "VirtualAccessServer", "Virtual Access Server", new Type[0])]
public class VirtualAccessServer : IVirtualDevice, IAccessServer
{
    /// <summary>
    /// Assignments are kept in insertion order, and duplicates are allowed.
    /// </summary>
    private readonly List<Locker> list = new List<Locker>();

    public void AssignCard(string cardNumber, long lockerId)
    {
        // Existing entries are not checked, so assigning the same locker twice produces two
        // entries.
        list.Add(new Locker(lockerId, cardNumber));
    }

    public long? AssignCardEx(AssignCardDto assignCardDto)
    {
        throw new NotImplementedException();
    }

    public bool CheckCard(CardData cardScannedResult)
    {
        throw new NotImplementedException();
    }

    public bool CheckMembershipAddOn()
    {
        throw new NotImplementedException();
    }

    public void CloseGate(string gateName)
    {
        throw new NotImplementedException();
    }

    public void DetachCard(string cardNumber, long lockerId)
    {
        // Removes every entry for the locker, whatever card number it holds; cardNumber is
        // ignored.
        list.RemoveAll(x => x.LockerId == lockerId);
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// Ignores its arguments and returns a new plain object.
    /// </summary>
    public object DoAction(params object[] args)
    {
        return new object();
    }

    public string? GetCardNumber(long lockerId, DateTime? startDate = null, DateTime? endDate = null)
    {
        throw new NotImplementedException();
    }

    public InternalKeyStatus GetKeyStatus(string cardNumer)
    {
        throw new NotImplementedException();
    }

    public LockerInfo GetLockerInfoByCardNumber(string cardNumber)
    {
        throw new NotImplementedException();
    }

    public LockerInfo GetLockerInfoByLockerId(long lockerId)
    {
        throw new NotImplementedException();
    }

    public LockerInfo[] GetUsedLockers()
    {
        // Reads the card number as a user id: "12345" gives 12345, but a non-numeric value such as
        // "AB12" gives 0, because TryParse overwrites the -1 with 0 when it fails.
        Func<string, long> getUserId = s =>
        {
            long result = -1;
            long.TryParse(s, out result);
            return result;
        };

        // Produces one LockerInfo per list entry, so duplicates appear twice.
        return list.Select(x => new LockerInfo { CardNumber = x.CardNumber, UserId = getUserId(x.CardNumber), LockerId = x.LockerId }).ToArray();
    }

    public long? GetUserIdByCardNumber(string cardNumber)
    {
        throw new NotImplementedException();
    }

    public LockerInfo[] GetUserLockers(long userId, bool webMode)
    {
        throw new NotImplementedException();
    }

    public bool Initialize() => true;

    public void OpenGate(string gateName, int time)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Always true, so callers go on to EnrollFingerprint and receive its UndefinedError DTO.
    /// </summary>
    public bool HasFingerprintEnrollmentConfiguration()
    {
        return true;
    }

    public FingerprintDto EnrollFingerprint()
    {
        return new FingerprintDto { FingerprintOperationStatus = FingerprintOperationStatus.UndefinedError, ErrorMessageFromDevice = "Not implemented in the virtual device" };
    }

    public FingerprintDto EnrollFingerprintWith1Image(string deviceId, byte[] image)
    {
        return new FingerprintDto { FingerprintOperationStatus = FingerprintOperationStatus.UndefinedError, ErrorMessageFromDevice = "Not implemented in the virtual device" };
    }

    public FingerprintDto EnrollFingerprintWith2Image(string deviceId, byte[] image1, byte[] image2)
    {
        return new FingerprintDto { FingerprintOperationStatus = FingerprintOperationStatus.UndefinedError, ErrorMessageFromDevice = "Not implemented in the virtual device" };
    }

    /// <summary>
    /// Immutable pairing of a locker id with its card number.
    /// </summary>
    private class Locker
    {
        public long LockerId { get; }
        public string CardNumber { get; }

        public Locker(long lockerId, string cardNumber)
        {
            LockerId = lockerId;
            CardNumber = cardNumber;
        }
    }
}
