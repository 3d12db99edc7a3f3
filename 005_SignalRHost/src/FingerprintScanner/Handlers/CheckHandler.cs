/*
 * Decides whether a fingerprint can be captured, returning false instead of throwing when anything
 * fails.
 */
using DeviceIntegrator.Devices.AccessServer;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Devices;
using NLog;
using System;

namespace SignalRHost.FingerprintScanner.Handlers
{
    [Dependency]
    public sealed class CheckHandler : ICheckHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ISelectedDevicesSettings _selectedDevicesSettings;
        
        private readonly IDeviceFactory _deviceFactory;

        public CheckHandler(ISelectedDevicesSettings selectedDevicesSettings, IDeviceFactory deviceFactory)
        {
            _selectedDevicesSettings = selectedDevicesSettings;
            _deviceFactory = deviceFactory;
        }

        public bool Handle()
        {
            try
            {
                // A configured access server takes precedence: when it can be created, its
                // enrollment configuration alone decides the answer and the fingerprint reader
                // setting is not consulted.
                if (_deviceFactory.TryCreate<IAccessServer>(_selectedDevicesSettings.SelectedAccessServier) is Some<IAccessServer> accessServer)
                {
                    return accessServer.Value.HasFingerprintEnrollmentConfiguration();
                }

                // Without an access server, any non-blank fingerprint reader name counts as
                // available; the reader itself is not created or probed here.
                return !string.IsNullOrWhiteSpace(_selectedDevicesSettings.SelectedFingerprintReader);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "CheckHandler.Handle.");
                return false;
            }
        }
    }
}
