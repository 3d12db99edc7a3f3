namespace DeviceIntegrator.Devices.Errors;

/// <summary>
/// Fingerprint scanner codes beside ErrorCodes.FingerprintScanner.DeviceError (1) and
/// InsufficientQuality (2); Unknown is the generic 100.
/// </summary>
public enum FingerprintScannerErrorCodeEnum
{
    NotDetected = 3,
    Unknown = 100
}
