/*
 * Gantner-specific card reader that exposes its channel, the card number, reading and writing of
 * locker info, and the last error code.
 */
using DeviceIntegrator.Devices.CardReader.Gantner.Channels;
using DeviceIntegrator.Devices.CardReader.Gantner.Dto;
using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Devices.CardReader.Gantner;

public interface IGantnerCardReader : ICardReader
{
    IGantnerChannel Channel { get; }

    string GetCardNumber();
    LockerInfo ReadLockerInformation();
    bool WriteLockerInfo(LockerInfo lockerInformation);
    string GetLastErrorCode();
}
