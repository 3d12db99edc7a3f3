/*
 * The two fingerprint operations a PocketKey reader can be asked to perform.
 */
namespace DeviceIntegrator.Devices.CardReader.PocketKey;

public enum PocketKeyAction
{
    EnrollFingerprint,
    ClearFingerprint
}
