/*
 * Closes the fiscal shift on the configured fiscal printer and returns the printed shift report. A
 * remote printer gets the request forwarded as a single remote command, and its result is passed
 * back untouched. A local printer must be fiscalized before the shift report is printed. A report
 * flagged with an error becomes a DeviceException instead of being returned.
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
using SignalRHost.ReceiptPrinter.Factories;

namespace SignalRHost.ReceiptPrinter.Handlers;

[Dependency]
public sealed class CloseFiscalShiftHandler : ICloseFiscalShiftHandler
{
    private readonly IReceiptPrinterFactory _receiptPrinterFactory;
    private readonly ITime _time;
    private readonly IRemotePrinterCommandExecutor _remotePrinterCommandExecutor;

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public CloseFiscalShiftHandler(IReceiptPrinterFactory receiptPrinterFactory, ITime time,
        IRemotePrinterCommandExecutor remotePrinterCommandExecutor)
    {
        _receiptPrinterFactory = receiptPrinterFactory;
        _time = time;
        _remotePrinterCommandExecutor = remotePrinterCommandExecutor;
    }

    public ReportResultDto Handle(ReportDto input)
    {
        var receiptPrinter = _receiptPrinterFactory.CreateFiscalPrinter();

        if (receiptPrinter.IsRemote())
        {
            return _remotePrinterCommandExecutor
                .Execute<ReportDto, ReportResultDto>(new RemoteCommand<ReportDto>(input, RemoteMethod.CloseFiscalShift));
        }

        // This is checked before printing, so an unfiscalized local device never prints a shift
        // report.
        if (!receiptPrinter.GetIsFiscalized())
        {
            Logger.Error("The reciept printer is marked as not fiscalized!");

            throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter,
                ThermalPrinterErrorCodeEnum.DeviceNotFiscalized));
        }

        var result = receiptPrinter.PrintShiftReport(input);
        if (result.ErrorOccurred)
        {
            throw DeviceException.CreateFromReportResult(result);
        }

        // A DateTime.MinValue print time is replaced with the current time from ITime. In both
        // cases the value is made Unspecified before it is returned.
        result.PrintTime = result.PrintTime == DateTime.MinValue ? _time.Now().ToUnspecified() : result.PrintTime.ToUnspecified();

        return result;
    }
}
