/*
 * Locker manager device with the card and locker calls of ILockerProtocol, except
 * ImplementationName.
 */
using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Devices.Lockers;

public interface ILockerManager : IDevice
{
    void AssignCard(string cardNumber, long lockerId);
    long? AssignCardEx(AssignCardDto assignCardDto);
    void DetachCard(string cardNumber, LockerDto locker);

    LockerDto[] GetUsedLockers();
    LockerDto GetLockerInfoByLockerNumber(string lockerNumber);
}
