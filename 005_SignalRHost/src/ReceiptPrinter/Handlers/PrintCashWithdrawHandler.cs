/*
 * Prints a cash withdrawal on the fiscal printer and records it. Handle gets the fiscal printer
 * from the factory. A remote printer receives the request as a PrintCashWithdraw command, and its
 * result is returned without further checks or saving. For a local printer the result must report
 * no error. It then gets a print time, which falls back to the current time when the printer left
 * it unset, and is stored in the local database as a cash register operation.
 */
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.ReceiptPrinter;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote.Commands;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Wrappers;
using SignalRHost.Base;
using SignalRHost.ReceiptPrinter.Factories;

namespace SignalRHost.ReceiptPrinter.Handlers;

[Dependency(LifetimeScope = LifetimeScope.ContainerScoped)]
public sealed class PrintCashWithdrawHandler : IPrintCashWithdrawHandler
{
    private readonly IReceiptPrinterFactory _receiptPrinterFactory;
    private readonly IReceiptDbService _receiptLocalDbService;
    private readonly ITime _time;
    private readonly IRemotePrinterCommandExecutor _remotePrinterCommandExecutor;

    public PrintCashWithdrawHandler(
        IReceiptPrinterFactory receiptPrinterFactory,
        IReceiptDbService receiptLocalDbService,
        ITime time,
        IRemotePrinterCommandExecutor remotePrinterCommandExecutor)
    {
        _receiptPrinterFactory = receiptPrinterFactory;
        _receiptLocalDbService = receiptLocalDbService;
        _time = time;
        _remotePrinterCommandExecutor = remotePrinterCommandExecutor;
    }

    public ReportResultDto Handle(ReportDto input)
    {
        var printer = _receiptPrinterFactory.CreateFiscalPrinter();
        if (printer.IsRemote())
        {
            return _remotePrinterCommandExecutor.Execute<ReportDto, ReportResultDto>(
                new RemoteCommand<ReportDto>(input, RemoteMethod.PrintCashWithdraw));
        }

        var reportResult = printer.PrintCashWithdraw(input);

        // The error check runs before the time fix and the save, so a failed withdrawal throws a
        // DeviceException and leaves no local record.
        if (reportResult.ErrorOccurred)
        {
            throw DeviceException.CreateFromReportResult(reportResult);
        }

        // The printer leaving PrintTime at MinValue is treated as no time given. For example, an
        // unset time becomes ITime's current time, while a real printer time is kept; both end up
        // with unspecified kind.
        reportResult.PrintTime = reportResult.PrintTime == DateTime.MinValue
            ? _time.Now().ToUnspecified()
            : reportResult.PrintTime.ToUnspecified();

        _receiptLocalDbService.SaveNewCashRegisterOperationInLocalDb(input, reportResult);

        return reportResult;
    }
}
