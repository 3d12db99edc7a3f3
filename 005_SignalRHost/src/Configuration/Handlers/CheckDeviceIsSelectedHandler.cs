/*
 * Answers whether a device of the requested kind can be created from the current selection. It
 * maps each DeviceKind to its device interface and the matching selected-device setting, asks the
 * device factory to try creating it, and returns whether a value came back. Each call is logged
 * under a log file scope for that device kind. An unknown kind goes through a contract failure. A
 * new DeviceKind needs its own case before it can be checked.
 */
namespace SignalRHost.Configuration.Handlers;

using Quaratro.Common.Devices;
using Quaratro.Common.Logs;
using DeviceIntegrator.Infrastructure.Configuration.DeviceConfiguration;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Devices;
using DeviceIntegrator.Infrastructure.Validation;
using NLog;
using Request;

[Dependency]
public sealed class CheckDeviceIsSelectedHandler : ICheckDeviceIsSelectedHandler
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IDeviceFactory _deviceFactory;
    private readonly ISelectedDevicesSettings _selectedDevicesSettings;

    public CheckDeviceIsSelectedHandler(IDeviceFactory deviceFactory, ISelectedDevicesSettings selectedDevicesSettings)
    {
        _deviceFactory = deviceFactory;
        _selectedDevicesSettings = selectedDevicesSettings;
    }

    public bool Handle(CheckIfDeviceIsSelectedRequest request)
    {
        // The requested kind chooses both the switch branch and the log file scope.
        DeviceKind device = request.Device;

        // The using declaration ends the scope when Handle returns, on every branch including the
        // default one.
        using var _ = LoggingManager.SetLogFileScope(device, "CheckDeviceIsSelected");
        Logger.Info("Checking if {0} is selected", device);

        // Each case returns only HasValue of what TryCreate gives for the selected setting; the
        // created value itself is not kept.
        switch (device)
        {
            case DeviceKind.BarcodeComReader: return _deviceFactory.TryCreate<DeviceIntegrator.Devices.BarcodeReader.IBarcodeReader>(_selectedDevicesSettings.SelectedBarcodeReader).HasValue;
            case DeviceKind.CardReader: return _deviceFactory.TryCreate<DeviceIntegrator.Devices.CardReader.ICardReader>(_selectedDevicesSettings.SelectedCardReader).HasValue;
            case DeviceKind.SignatureReader: return _deviceFactory.TryCreate<DeviceIntegrator.Devices.SignatureReader.ISignatureReader>(_selectedDevicesSettings.SelectedSignatureReader).HasValue;
            case DeviceKind.ReceiptPrinter: return _deviceFactory.TryCreate<DeviceIntegrator.Devices.ReceiptPrinter.IReceiptPrinter>(_selectedDevicesSettings.SelectedPrinter).HasValue;
            case DeviceKind.DocumentScanner: return _deviceFactory.TryCreate<DeviceIntegrator.Devices.DocumentScanner.IDocumentScanner>(_selectedDevicesSettings.SelectedDocumentScanner).HasValue;
            case DeviceKind.CardPrinter: return _deviceFactory.TryCreate<DeviceIntegrator.Devices.Zebra.ICardPrinter>(_selectedDevicesSettings.SelectedCardPrinter).HasValue;
            case DeviceKind.TransactionTerminal: return _deviceFactory.TryCreate<DeviceIntegrator.Devices.TransactionTerminal.ITransactionTerminal>(_selectedDevicesSettings.SelectedTerminal).HasValue;
            case DeviceKind.AccessServer: return _deviceFactory.TryCreate<DeviceIntegrator.Devices.AccessServer.IAccessServer>(_selectedDevicesSettings.SelectedAccessServier).HasValue;
            case DeviceKind.TicketPrinter: return _deviceFactory.TryCreate<DeviceIntegrator.Devices.TicketPrinter.ITicketPrinter>(_selectedDevicesSettings.SelectedTicketPrinter).HasValue;
            case DeviceKind.BenefitCardReader: return _deviceFactory.TryCreate<DeviceIntegrator.Devices.CardReader.Benefit.IBenefitCardReader>(_selectedDevicesSettings.SelectedBenefitCardReader).HasValue;
            // The additional non-fiscal printer is checked through its own interface and setting,
            // separately from ReceiptPrinter.
            case DeviceKind.NonFiscalReceiptPrinter: return _deviceFactory.TryCreate<DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.AdditionalNonFiscal.IAdditionalNonFiscalReceiptPrinter>(_selectedDevicesSettings.SelectedAdditionalNonFiscalReceiptPrinter).HasValue;
            case DeviceKind.CardSupplier: return _deviceFactory.TryCreate<DeviceIntegrator.Devices.CardSupplier.ICardSupplier>(_selectedDevicesSettings.SelectedCardSupplier).HasValue;
            case DeviceKind.FiscalizationControl: return _deviceFactory.TryCreate<DeviceIntegrator.Devices.FiscalizationControl.IFiscalizationControl>(_selectedDevicesSettings.SelectedFiscalizationControl).HasValue;
            case DeviceKind.FingerprintReader: return _deviceFactory.TryCreate<DeviceIntegrator.Devices.Suprema.IFingerprintReader>(_selectedDevicesSettings.SelectedFingerprintReader).HasValue;
            default:
                // ContractValidation.Fail decides what an unknown kind does; the return false runs
                // only if Fail returns normally.
                ContractValidation.Fail($"Unknown device kind {request.Device} to check.");
                return false;
        }
    }
}
