/*
 * Outcome codes of a fingerprint operation; NotDefined is the zero value.
 */
namespace DeviceIntegrator.Devices.Biometric;

public enum FingerprintOperationStatus
{
    NotDefined,
    ReaderNotDetected,
    DeviceError,
    InsufficientQuality,
    UndefinedError,
    Ok
}
