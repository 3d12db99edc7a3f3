/*
 * Exposes fingerprint operations to SignalR clients: one call reports whether a fingerprint can be
 * captured and another returns a captured fingerprint. Both methods hand the work to injected
 * handlers and return their result unchanged.
 */
using DeviceIntegrator.Devices.Biometric;
using Microsoft.AspNetCore.SignalR;
using SignalRHost.FingerprintScanner.Facade;
using SignalRHost.FingerprintScanner.Handlers;
using System.Threading.Tasks;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace SignalRHost.FingerprintScanner
{
    /// <summary>
    /// Class for client-server events managing.
    /// </summary>
    [Dependency]
    public class FingerprintScannerHub : Hub, IFingerprintScannerFacade
    {
        private readonly ICheckHandler _checkHandler;
        
        private readonly IScanHandler _scanHandler;

        public FingerprintScannerHub(ICheckHandler checkHandler, IScanHandler scanHandler)
        {
            _checkHandler = checkHandler;
            _scanHandler = scanHandler;
        }

        /// <summary>
        /// Checks the availability.
        /// </summary>
        /// <returns>System.Boolean.</returns>
        public async Task<bool> CheckIsAvailable()
        {
            // Yielding first makes the rest of the method run as a continuation, so the
            // synchronous handler runs after the hub method has already handed back a task.
            await Task.Yield();
            return _checkHandler.Handle();
        }

        /// <summary>
        /// Gets the fingerprint.
        /// </summary>
        /// <returns>FingerprintDto.</returns>
        public async Task<FingerprintDto> GetFingerprint()
        {
            await Task.Yield();
            return _scanHandler.Handle();
        }
    }
}
