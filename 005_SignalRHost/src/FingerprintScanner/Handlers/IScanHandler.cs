/*
 * Synchronous contract that produces a single fingerprint result.
 */
namespace SignalRHost.FingerprintScanner.Handlers;

using DeviceIntegrator.Devices.Biometric;

public interface IScanHandler
{
    FingerprintDto Handle();
}
