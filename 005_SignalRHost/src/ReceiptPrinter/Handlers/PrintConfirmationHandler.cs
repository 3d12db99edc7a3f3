/*
 * Prints a user confirmation document and returns the printer's result with a print time filled
 * in. Handle chooses the non-fiscal printer only for a document flagged as an additional document
 * after a sale. It falls back to the fiscal printer when that flag is off or the factory returns
 * no non-fiscal printer. A remote printer gets the request as a PrintConfirmation command. The
 * local result is neither checked for an error nor saved.
 */
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.ReceiptPrinter;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote.Commands;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Wrappers;
using NLog;
using SignalRHost.ReceiptPrinter.Factories;

namespace SignalRHost.ReceiptPrinter.Handlers;

[Dependency(LifetimeScope = LifetimeScope.ContainerScoped)]
public sealed class PrintConfirmationHandler : IPrintConfirmationHandler
{
    private readonly IReceiptPrinterFactory _receiptPrinterFactory;
    private readonly ITime _time;
    private readonly IRemotePrinterCommandExecutor _remotePrinterCommandExecutor;

    public PrintConfirmationHandler(IReceiptPrinterFactory receiptPrinterFactory, ITime time,
        IRemotePrinterCommandExecutor remotePrinterCommandExecutor)
    {
        _receiptPrinterFactory = receiptPrinterFactory;
        _time = time;
        _remotePrinterCommandExecutor = remotePrinterCommandExecutor;
    }

    public ReportResultDto Handle(ReportDto input)
    {
        // Starting from None lets the single HasValue fallback below cover both the flag-off case
        // and an empty optional from CreateNonFiscalPrinter.
        IOptional<IReceiptPrinter> printerOptional = Optional<IReceiptPrinter>.None();

        if (input.IsAdditionalDocumentAfterSale)
        {
            printerOptional = _receiptPrinterFactory.CreateNonFiscalPrinter();
        }

        if (!printerOptional.HasValue)
        {
            printerOptional = Optional<IReceiptPrinter>.Some(_receiptPrinterFactory.CreateFiscalPrinter());
        }

        var printer = printerOptional.Value;

        // The remote decision is made on whichever printer was chosen, so a remote non-fiscal
        // printer also forwards the request.
        if (printer.IsRemote())
        {
            return _remotePrinterCommandExecutor.Execute<ReportDto, ReportResultDto>(
                new RemoteCommand<ReportDto>(input, RemoteMethod.PrintConfirmation));
        }

        var reportResult = printer.PrintUserConfirmation(input);

        // A MinValue print time is replaced by the current time from ITime, and both branches
        // convert the value to unspecified kind.
        reportResult.PrintTime = reportResult.PrintTime == DateTime.MinValue
            ? _time.Now().ToUnspecified()
            : reportResult.PrintTime.ToUnspecified();

        return reportResult;
    }
}
