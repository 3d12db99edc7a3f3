/*
 * Resolves the two receipt printers named in settings: an optional additional non-fiscal printer
 * and the main fiscal printer.
 */
using DeviceIntegrator.Devices.ReceiptPrinter;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.AdditionalNonFiscal;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Devices;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace SignalRHost.ReceiptPrinter.Factories
{
    [Dependency]
    public class ReceiptPrinterFactory : IReceiptPrinterFactory
    {
        private readonly IConfiguredPrinterSettings _settings;

        private readonly IAdditionalNonFiscalReceiptPrinterSettings _additionalNonFiscalReceiptPrinterSettings;

        private readonly IReceiptPrinterSettings _receiptPrinterSettings;

        private readonly IDeviceFactory _deviceFactory;

        public ReceiptPrinterFactory(
            IConfiguredPrinterSettings settings,
            IDeviceFactory deviceFactory,
            IAdditionalNonFiscalReceiptPrinterSettings additionalNonFiscalReceiptPrinterSettings,
            IReceiptPrinterSettings receiptPrinterSettings)
        {
            _settings = settings;
            _deviceFactory = deviceFactory;
            _additionalNonFiscalReceiptPrinterSettings = additionalNonFiscalReceiptPrinterSettings;
            _receiptPrinterSettings = receiptPrinterSettings;
        }

        public IOptional<IReceiptPrinter> CreateNonFiscalPrinter()
        {
            // Uses TryCreate, so the non-fiscal printer may be absent and callers must check the
            // optional; the additional non-fiscal printer is handed out through the general
            // receipt printer interface.
            return _deviceFactory.TryCreate<IAdditionalNonFiscalReceiptPrinter>(_additionalNonFiscalReceiptPrinterSettings.SelectedAdditionalNonFiscalReceiptPrinter);
        }

        public IReceiptPrinter CreateFiscalPrinter()
        {
            // Uses plain Create, so the fiscal printer comes back without an optional wrapper and
            // callers get whatever the device factory returns.
            return _deviceFactory.Create<IReceiptPrinter>(_receiptPrinterSettings.SelectedPrinter);
        }
    }
}
