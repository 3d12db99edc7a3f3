/*
 * Locker backend contract: an online flag, a locker number lookup per device and card, and
 * per-device clearing.
 */
namespace DeviceIntegrator.Devices.CardReader.Gantner.GatNetWriter.Lockers;

public interface ILockerSystem
{
    bool IsOnline { get; }

    string GetLockerNumber(string uniqueDeviceId, string cardNumber);

    void ClearLockerNumber(string uniqueDeviceId);
}
