/*
 * Prints the fiscal cash state report on the fiscal printer. A remote printer receives the request
 * as a PrintFiscalState command, and that result is returned unchanged. For a local printer,
 * Handle refuses to print unless the printer reports itself fiscalized. It then prints the cash
 * state, turns a printer-reported error into a DeviceException and fills in a missing print time.
 * Both failures are logged before they are thrown, and nothing is saved locally.
 */
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.ReceiptPrinter;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote.Commands;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Wrappers;
using NLog;
using Quaratro.Common.Logs;
using SignalRHost.ReceiptPrinter.Factories;

namespace SignalRHost.ReceiptPrinter.Handlers;

[Dependency(LifetimeScope = LifetimeScope.ContainerScoped)]
public sealed class PrintFiscalStateHandler : IPrintFiscalStateHandler
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IReceiptPrinterFactory _receiptPrinterFactory;
    private readonly ITime _time;
    private readonly IRemotePrinterCommandExecutor _remotePrinterCommandExecutor;

    public PrintFiscalStateHandler(IReceiptPrinterFactory receiptPrinterFactory, ITime time,
        IRemotePrinterCommandExecutor remotePrinterCommandExecutor)
    {
        _receiptPrinterFactory = receiptPrinterFactory;
        _time = time;
        _remotePrinterCommandExecutor = remotePrinterCommandExecutor;
    }

    public ReportResultDto Handle(ReportDto input)
    {
        var printer = _receiptPrinterFactory.CreateFiscalPrinter();
        if (printer.IsRemote())
        {
            return _remotePrinterCommandExecutor.Execute<ReportDto, ReportResultDto>(
                new RemoteCommand<ReportDto>(input, RemoteMethod.PrintFiscalState));
        }

        // The fiscalized check comes after the remote branch, so it is only asked of a local
        // printer. An unfiscalized printer fails with DeviceNotFiscalized under the
        // LocalOperations prefix.
        if (!printer.GetIsFiscalized())
        {
            Logger.Error("The reciept printer is marked as not fiscalized!");
            throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.LocalOperations,
                ThermalPrinterErrorCodeEnum.DeviceNotFiscalized));
        }

        var reportResult = printer.PrintCashState(input);
        // An error flag set by the printer is logged with the dumped result and then rethrown as a
        // DeviceException built from that result.
        if (reportResult.ErrorOccurred)
        {
            Logger.Error("The receipt printer returned an error {0}", reportResult.Dump());
            throw DeviceException.CreateFromReportResult(reportResult);
        }

        // A printer that leaves PrintTime at MinValue gets the current time instead. Either way
        // the time is returned with unspecified kind.
        reportResult.PrintTime = reportResult.PrintTime == DateTime.MinValue
            ? _time.Now().ToUnspecified()
            : reportResult.PrintTime.ToUnspecified();

        return reportResult;
    }
}
