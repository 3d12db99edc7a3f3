/*
 * Resolves the fiscalization control device named in settings, returned as an optional rather than
 * a bare instance.
 */
using DeviceIntegrator.Devices.FiscalizationControl;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Devices;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace SignalRHost.ReceiptPrinter.Factories
{
    [Dependency]
    public class FiscalizationControlFactory : IFiscalizationControlFactory
    {
        private readonly IDeviceFactory _deviceFactory;

        private readonly IFiscalizationControlSettings _fiscalizationControlSettings;

        public FiscalizationControlFactory(
            IDeviceFactory deviceFactory,
            IFiscalizationControlSettings fiscalizationControlSettings)
        {
            _deviceFactory = deviceFactory;
            _fiscalizationControlSettings = fiscalizationControlSettings;
        }

        /// <summary>
        /// TryCreate is used, unlike the Create calls in the hubs, so callers must check the
        /// optional before use; the device is resolved from the current setting on every call and
        /// not cached by this class.
        /// </summary>
        public IOptional<IFiscalizationControl> Create()
        {
            return _deviceFactory.TryCreate<IFiscalizationControl>(_fiscalizationControlSettings.FiscalizationControlSelected);
        }
    }
}
