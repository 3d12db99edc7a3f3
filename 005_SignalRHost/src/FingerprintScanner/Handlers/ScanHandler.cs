/*
 * Captures one fingerprint, preferring enrollment through the selected access server and falling
 * back to the selected fingerprint reader. A missing reader or a non-Ok status ends in an
 * exception, and every exception raised in the method, including those two, is logged and rethrown
 * through CreateDeviceException with the fingerprint-scanner prefix.
 */
using SignalRHost.TransactionTerminal;
using DeviceIntegrator.Devices.AccessServer;
using DeviceIntegrator.Devices.Biometric;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.Suprema;
using DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;
using System;
using DeviceIntegrator.Infrastructure.Devices;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace SignalRHost.FingerprintScanner.Handlers
{
    [Dependency]
    public class ScanHandler : IScanHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ISelectedDevicesSettings _selectedDevicesSettings;

        private readonly IDeviceFactory _deviceFactory;

        public ScanHandler(IDeviceFactory deviceFactory, ISelectedDevicesSettings selectedDevicesSettings)
        {
            _deviceFactory = deviceFactory;
            _selectedDevicesSettings = selectedDevicesSettings;
        }

        public FingerprintDto Handle()
        {
            try
            {
                var accessServer = _deviceFactory.TryCreate<IAccessServer>(_selectedDevicesSettings.SelectedAccessServier);

                FingerprintDto result = null;

                // The access server is used only when it exists and has an enrollment
                // configuration; otherwise result stays null.
                if (accessServer.HasValue && accessServer.Value.HasFingerprintEnrollmentConfiguration())
                {
                    result = accessServer.Value.EnrollFingerprint();
                }

                // Null here covers three cases: no access server, no enrollment configuration, or
                // an enrollment call that returned null; each one falls through to the reader.
                if (result == null)
                {
                    var fingerprintScanner = _deviceFactory.TryCreate<IFingerprintReader>(_selectedDevicesSettings.SelectedFingerprintReader);

                    if (!fingerprintScanner.HasValue)
                    {
                        Logger.Error("Fingerprint scanner is not connected.");
                        // The reader is created only on this fallback path, so a missing reader is
                        // reported only when the access server could not supply a fingerprint.
                        throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.FingerprintScanner, ErrorCodeEnum.DeviceNotConnected));
                    }

                    result = fingerprintScanner.Value.GetFingerprint();
                }

                // Any status other than Ok becomes a device exception built from that
                // status.
                if (result.FingerprintOperationStatus != FingerprintOperationStatus.Ok)
                {
                    throw new DeviceException(ErrorCodes.FingerprintScanner.CreateFromStatus(result.FingerprintOperationStatus));
                }

                return result;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception occured on handling fingerprint scan");
                throw e.CreateDeviceException(ErrorPrefixEnum.FingerprintScanner);
            }
        }
    }
}
