/*
 * Prints a refund receipt. Handle uses the non-fiscal printer for a receipt marked not fiscal when
 * the factory supplies one, and the fiscal printer otherwise. Remote printers get the request as a
 * PrintRefund command. A local printer implementing IPrintableRefund prints the refund itself.
 * Otherwise, when settings allow, a named virtual device from the device factory stands in;
 * without either, the call fails with OperationIsNotSupported. PrintRefund marks the receipt as a
 * refund, registers it for fiscalization control with refund set, attaches any control code and
 * hands print failures back to the control handler. Refunds are not checked against or saved to
 * the local database, and are not persisted to file.
 */
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.ReceiptPrinter;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote.Commands;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Devices;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Wrappers;
using NLog;
using Quaratro.Common.Logs;
using SignalRHost.ReceiptPrinter.Factories;

namespace SignalRHost.ReceiptPrinter.Handlers;

[Dependency(LifetimeScope = LifetimeScope.ContainerScoped)]
public sealed class RefundHandler : IRefundHandler
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IFiscalizationControlHandler _fiscalizationControlHandler;
    private readonly IReceiptPrinterFactory _receiptPrinterFactory;
    private readonly ITime _time;
    private readonly IRemotePrinterCommandExecutor _remotePrinterCommandExecutor;
    private readonly IReceiptPrinterSettings _receiptPrinterSettings;
    private readonly IDeviceFactory _deviceFactory;

    public RefundHandler(IFiscalizationControlHandler fiscalizationControlHandler,
        IReceiptPrinterFactory receiptPrinterFactory,
        ITime time,
        IRemotePrinterCommandExecutor remotePrinterCommandExecutor,
        IReceiptPrinterSettings receiptPrinterSettings,
        IDeviceFactory deviceFactory)
    {
        _fiscalizationControlHandler = fiscalizationControlHandler;
        _receiptPrinterFactory = receiptPrinterFactory;
        _time = time;
        _remotePrinterCommandExecutor = remotePrinterCommandExecutor;
        _receiptPrinterSettings = receiptPrinterSettings;
        _deviceFactory = deviceFactory;
    }

    public ReceiptResultDto Handle(PrintReceiptDto input)
    {
        Logger.Info("Starting printing refund receipt: {0}", input.Dump());

        // An empty optional from the factory, or a fiscal receipt, falls back to the fiscal
        // printer at the HasValue check.
        IOptional<IReceiptPrinter> printerOptional = input.NotFiscal()
                ? _receiptPrinterFactory.CreateNonFiscalPrinter()
                : Optional<IReceiptPrinter>.None();
        if (!printerOptional.HasValue)
        {
            printerOptional = Optional<IReceiptPrinter>.Some(_receiptPrinterFactory.CreateFiscalPrinter());
        }

        var printer = printerOptional.Value;
        if (printer.IsRemote())
        {
            return _remotePrinterCommandExecutor.Execute<PrintReceiptDto, ReceiptResultDto>(
                new RemoteCommand<PrintReceiptDto>(input, RemoteMethod.PrintRefund));
        }

        // Refund support is a separate interface, so it is decided by the chosen printer's runtime
        // type, not by configuration.
        if (printer is IPrintableRefund refund)
        {
            return PrintRefund(refund, input);
        }

        if (_receiptPrinterSettings.ProcessRefundWhenNotSupportedByPrinter)
        {
            // The device is created by name and cast directly to IPrintableRefund. If the created
            // device does not implement it, the cast throws InvalidCastException.
            var virtualRefundPrinter = (IPrintableRefund)_deviceFactory.Create<IReceiptPrinter>("VirtualPosnetThermal");
            return PrintRefund(virtualRefundPrinter, input);
        }

        Logger.Info("Refund is not implemented on {0}", printer.GetType().Name);
        // This is reached only for a local printer without refund support when the fallback
        // setting is off.
        throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.LocalOperations,
            ErrorCodeEnum.OperationIsNotSupported));
    }

    private ReceiptResultDto PrintRefund(IPrintableRefund refundPrinter, PrintReceiptDto receiptDto)
    {
        // Marking comes first so the marked DTO is what gets registered and then printed.
        receiptDto.MarkAsRefund();

        // Registration passes refund as true. A null or blank control code leaves AdditionalData
        // unchanged on both the receipt and the result.
        var fiscalizationControlCode = RegisterRefund(receiptDto, true);
        if (!string.IsNullOrWhiteSpace(fiscalizationControlCode))
        {
            receiptDto.AdditionalData.Add(new KeyValueStruct().SetFiscalizationControlCode(fiscalizationControlCode));
        }

        ReceiptResultDto? receiptResultDto = null;
        try
        {
            receiptResultDto = refundPrinter.PrintRefund(receiptDto);
            if (!string.IsNullOrWhiteSpace(fiscalizationControlCode))
            {
                receiptResultDto.AdditionalData.Add(
                    new KeyValueStruct().SetFiscalizationControlCode(fiscalizationControlCode));
            }
        }
        catch (Exception e)
        {
            Logger.Error(e, "Failed to print print refund {0}", receiptDto.Dump());
            // On an exception the control handler gets a new empty result, refund true and the
            // exception. Anything the handler throws ends the call.
            HandleIfPrintFailed(
                new ProcessPrintFailedRequest(fiscalizationControlCode, receiptDto, new ReceiptResultDto(), true, e));
        }

        // A refund that returns without throwing but reports failure is handed to the same
        // handling, without an exception.
        if (!receiptResultDto.IsSuccess)
        {
            HandleIfPrintFailed(
                new ProcessPrintFailedRequest(fiscalizationControlCode, receiptDto, receiptResultDto, true, null));
        }

        // A MinValue print time becomes ITime's current time. Both branches return the value with
        // unspecified kind.
        receiptResultDto.PrintTime = receiptResultDto.PrintTime == DateTime.MinValue
            ? _time.Now().ToUnspecified()
            : receiptResultDto.PrintTime.ToUnspecified();

        return receiptResultDto;
    }

    /// <summary>
    /// No printer is passed to the control handler for refunds. An AggregateException is replaced
    /// by its inner exception when there is one and rethrown itself otherwise. Other exceptions
    /// pass through unlogged.
    /// </summary>
    private void HandleIfPrintFailed(ProcessPrintFailedRequest processPrintFailedRequest)
    {
        try
        {
            _fiscalizationControlHandler.Handle(processPrintFailedRequest, null);
        }
        catch (AggregateException e)
        {
            throw e.InnerException ?? e;
        }
    }

    /// <summary>
    /// The only caller passes true for refund, and the returned ControlCode may be null.
    /// </summary>
    private string? RegisterRefund(PrintReceiptDto receiptDto, bool refund)
    {
        var receiptControlResult =
            _fiscalizationControlHandler.Register(new FiscalizationControlRequest(receiptDto, refund));
        return receiptControlResult.ControlCode;
    }
}
