/*
 * Closes the fiscal day on the configured fiscal printer and returns the day report together with
 * the outcome of the terminal daily settlement. A remote printer receives the whole request as one
 * remote command, and its result is returned unchanged, skipping every local check. For a local
 * printer the order is fixed: first the fiscalization check, then the terminal settlement, then
 * the day report print. Because of that order, no settlement runs on an unfiscalized device.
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
using SignalRHost.TransactionTerminal.Handlers;

namespace SignalRHost.ReceiptPrinter.Handlers;

[Dependency]
public sealed class CloseFiscalDayHandler : ICloseFiscalDayHandler
{
    private readonly IReceiptPrinterFactory _receiptPrinterFactory;
    private readonly IMakeTerminalDailySettlementHandler _makeTerminalDailySettlementHandler;
    private readonly ITime _time;
    private readonly IRemotePrinterCommandExecutor _remotePrinterCommandExecutor;

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public CloseFiscalDayHandler(IReceiptPrinterFactory receiptPrinterFactory,
        IMakeTerminalDailySettlementHandler makeTerminalDailySettlementHandler, ITime time,
        IRemotePrinterCommandExecutor remotePrinterCommandExecutor)
    {
        _receiptPrinterFactory = receiptPrinterFactory;
        _makeTerminalDailySettlementHandler = makeTerminalDailySettlementHandler;
        _time = time;
        _remotePrinterCommandExecutor = remotePrinterCommandExecutor;
    }

    public CloseFiscalDayResultDto Handle(ReportDto input)
    {
        var receiptPrinter = _receiptPrinterFactory.CreateFiscalPrinter();

        if (receiptPrinter.IsRemote())
        {
            return _remotePrinterCommandExecutor
                .Execute<ReportDto, CloseFiscalDayResultDto>(
                    new RemoteCommand<ReportDto>(input, RemoteMethod.CloseFiscalDay));
        }

        // This fails before any settlement or printing. The error code combines the thermal
        // printer prefix with the not-fiscalized code.
        if (!receiptPrinter.GetIsFiscalized())
        {
            Logger.Error("The reciept printer is marked as not fiscalized!");

            throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter,
                ThermalPrinterErrorCodeEnum.DeviceNotFiscalized));
        }

        // Settlement runs before the report, and its outcome is kept even if printing then fails,
        // because it travels inside the thrown exception's result.
        var isSettlementMade = _makeTerminalDailySettlementHandler.Handle();

        var result = receiptPrinter.PrintDayReport(input);

        if (result.ErrorOccurred)
        {
            throw DeviceException.CreateFromReportResult(new CloseFiscalDayResultDto(result, isSettlementMade));
        }

        // A print time equal to DateTime.MinValue is treated as missing and replaced with the
        // current time from ITime. In both cases the value is converted with ToUnspecified.
        result.PrintTime = result.PrintTime == DateTime.MinValue ? _time.Now().ToUnspecified() : result.PrintTime.ToUnspecified();

        return new CloseFiscalDayResultDto(result, isSettlementMade);
    }
}
