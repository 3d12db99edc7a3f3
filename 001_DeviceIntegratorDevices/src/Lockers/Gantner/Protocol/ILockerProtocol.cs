/*
 * Locker protocol: assign or detach cards, list used lockers, look up a locker by number, and name
 * the implementation.
 */
namespace DeviceIntegrator.Devices.Lockers.Gantner.Protocol;

public interface ILockerProtocol
{
    void AssignCard(string cardNumber, long lockerId);
    long? AssignCardEx(AssignCardDto assignCardDto);
    void DetachCard(string cardNumber, LockerDto locker);
    LockerDto[] GetUsedLockers();
    LockerDto GetLockerInfoByLockerNumber(string lockerNumber);
    string ImplementationName { get; }
}
