/*
 * Asynchronous contract for checking scanner availability and reading one fingerprint.
 */
namespace SignalRHost.FingerprintScanner.Facade;

using System.Threading.Tasks;
using DeviceIntegrator.Devices.Biometric;

public interface IFingerprintScannerFacade
{
    Task<bool> CheckIsAvailable();

    Task<FingerprintDto> GetFingerprint();
}
