/*
 * A card reader device that can also enroll or clear a fingerprint.
 */
using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Devices.CardReader.PocketKey;

public interface IPocketKeyReader : ICardReader, IDevice
{
    void EnrollFingerPrint();

    void ClearFingerPrint();
}
