/*
 * Prints a cash deposit on the fiscal printer and records it. Handle gets the fiscal printer from
 * the factory. If that printer is remote, the request goes out as a PrintCashDeposit command and
 * the remote result comes back as is, with no error check, time stamping or local save. Otherwise
 * the local result is checked for an error, given a print time and saved to the local database
 * before it is returned.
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
public sealed class PrintCashDepositHandler : IPrintCashDepositHandler
{
    private readonly IReceiptDbService _receiptLocalDbService;
    private readonly IReceiptPrinterFactory _receiptPrinterFactory;
    private readonly ITime _time;
    private readonly IRemotePrinterCommandExecutor _remotePrinterCommandExecutor;

    public PrintCashDepositHandler(
        IReceiptPrinterFactory receiptPrinterFactory,
        IReceiptDbService receiptLocalDbService,
        ITime time,
        IRemotePrinterCommandExecutor remotePrinterCommandExecutor)
    {
        _receiptLocalDbService = receiptLocalDbService;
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
                new RemoteCommand<ReportDto>(input, RemoteMethod.PrintCashDeposit));
        }

        var reportResult = printer.PrintCashDeposit(input);
        // A printer-reported error becomes a DeviceException here, before the save, so a failed
        // deposit is never written to the local database.
        if (reportResult.ErrorOccurred)
        {
            throw DeviceException.CreateFromReportResult(reportResult);
        }

        // DateTime.MinValue means the printer gave no time, so the current time from ITime is used
        // instead. Either way the value is converted to unspecified kind before it is saved and
        // returned.
        reportResult.PrintTime = reportResult.PrintTime == DateTime.MinValue
            ? _time.Now().ToUnspecified()
            : reportResult.PrintTime.ToUnspecified();

        _receiptLocalDbService.SaveNewCashRegisterOperationInLocalDb(input, reportResult);

        return reportResult;
    }
}
