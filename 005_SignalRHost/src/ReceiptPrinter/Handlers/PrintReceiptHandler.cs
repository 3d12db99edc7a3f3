/*
 * Prints a sale receipt and ties it to fiscalization control. Handle chooses the printer and
 * forwards remote requests as a PrintReceipt command. For a local printer it checks fiscalization,
 * checks non-copy receipts against the local database by transaction id, fills a missing cash
 * total and checks copy support. PrintReceipt registers the receipt with the fiscalization control
 * handler, attaches any control code, prints, and passes print failures back to that handler.
 * Non-copy results are then saved locally and, when the setting is on, persisted to a file, all
 * inside a log scope named after the transaction.
 */
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.ReceiptPrinter;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.ReceiptFilePersistance;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote;
using DeviceIntegrator.Devices.ReceiptPrinter.Remote.Commands;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Wrappers;
using NLog;
using Quaratro.Common.Logs;
using SignalRHost.Base;
using SignalRHost.ReceiptPrinter.Factories;
using LoggingManager = Quaratro.Common.Logs.LoggingManager;

namespace SignalRHost.ReceiptPrinter.Handlers;

[Dependency(LifetimeScope = LifetimeScope.ContainerScoped)]
public sealed class PrintReceiptHandler : IPrintReceiptHandler
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IFiscalizationControlHandler _fiscalizationControlHandler;
    private readonly IReceiptPrinterFactory _receiptPrinterFactory;
    private readonly IReceiptFilePersistor _filePersistor;
    private readonly IReceiptDbService _receiptLocalDbService;
    private readonly ITime _time;
    private readonly IRemotePrinterCommandExecutor _remotePrinterCommandExecutor;
    private readonly IReceiptPrinterSettings _receiptPrinterSettings;

    public PrintReceiptHandler(
        IFiscalizationControlHandler fiscalizationControlHandler,
        IReceiptPrinterFactory receiptPrinterFactory,
        IReceiptFilePersistor filePersistor,
        IReceiptDbService receiptLocalDbService,
        ITime time,
        IRemotePrinterCommandExecutor remotePrinterCommandExecutor,
        IReceiptPrinterSettings receiptPrinterSettings)
    {
        _fiscalizationControlHandler = fiscalizationControlHandler;
        _receiptPrinterFactory = receiptPrinterFactory;
        _filePersistor = filePersistor;
        _receiptLocalDbService = receiptLocalDbService;
        _time = time;
        _remotePrinterCommandExecutor = remotePrinterCommandExecutor;
        _receiptPrinterSettings = receiptPrinterSettings;
    }

    public ReceiptResultDto Handle(PrintReceiptDto input)
    {
        // The scope routes this call's log lines to the receipt printer log, tagged with the
        // transaction id. The null-conditional only affects building that tag.
        using var scope = LoggingManager.SetLogFileScope(LogFile.ReceiptPrinter, $"PrintReceipt::{input?.TransactionId}");
        try
        {
            Logger.Info("Starting printing purchase receipt: {0}", input.Dump());

            // Only a receipt marked not fiscal tries the non-fiscal printer. A fiscal receipt, or
            // an empty optional from the factory, falls back to the fiscal printer.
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
                    new RemoteCommand<PrintReceiptDto>(input, RemoteMethod.PrintReceipt));
            }

            // This check runs after the remote branch, so a remote printer is never asked whether
            // it is fiscalized here.
            if (!printer.GetIsFiscalized())
            {
                Logger.Error("The reciept printer is marked as not fiscalized!");
                throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.LocalOperations,
                    ThermalPrinterErrorCodeEnum.DeviceNotFiscalized));
            }

            // Only non-copy receipts are checked against the local database, and only they are
            // saved after printing, so copies leave no local record. The check runs before
            // anything is printed.
            if (!input.IsCopy())
            {
                //Sprecava da se isti racune ponovi!
                _receiptLocalDbService.ValidateIfPrintReceiptOperationExistsInLocalDb(input.TransactionId);
            }

            // A missing TotalCashPaid becomes the sum of line amounts; for example, lines of 10.00
            // and 5.50 give 15.50. A value already set, including zero, is kept.
            if (input.TotalCashPaid is null)
            {
                input.TotalCashPaid = input.Lines.Sum(x => x.Amount);
            }

            if (input.IsCopy() && !printer.CanPrintCopy)
            {
                Logger.Error("The configured receipt printer can't print a copy!");
                throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.LocalOperations,
                    ThermalPrinterErrorCodeEnum.PrintCopyNotAvailable));
            }

            var receiptResult = PrintReceipt(printer, input);

            if (!input.IsCopy())
            {
                _receiptLocalDbService.SaveNewPrintReceiptOperationInLocalDb(input, receiptResult);
            }

            // File persistence runs only when FileSave is on. A failed persist is only logged and
            // does not fail the call, because the receipt is already printed and saved by this
            // point.
            if (_receiptPrinterSettings.FileSave &&
                !_filePersistor.Persist(input, receiptResult).IsValid)
            {
                Logger.Error("File print error: {0}", receiptResult.Dump());
            }

            return receiptResult;
        }
        catch (Exception e)
        {
            // Any exception from the steps above is logged with the input. A bare throw then
            // rethrows it with its original stack trace.
            Logger.Error(e, "Unhandled exception occurred when printing receipt {0}.", input.Dump());
            throw;
        }
    }

    /// <summary>
    /// Registration happens before printing so the control code is in the receipt's AdditionalData
    /// when the printer gets it. The code is then also copied onto the printed result.
    /// </summary>
    private ReceiptResultDto PrintReceipt(IReceiptPrinter receiptPrinter, PrintReceiptDto receiptDto)
    {
        var fiscalizationControlCode = RegisterReceipt(receiptDto, false);
        if (!string.IsNullOrWhiteSpace(fiscalizationControlCode))
        {
            receiptDto.AdditionalData.Add(new KeyValueStruct().SetFiscalizationControlCode(fiscalizationControlCode));
        }

        // The result is declared outside the try so the catch can pass on whatever was assigned,
        // or a new empty result, to the failure handling.
        ReceiptResultDto? receiptResultDto = null;
        try
        {
            receiptResultDto = receiptPrinter.PrintReceipt(receiptDto);
            // Every result that comes back from the printer gets an IsCopy entry holding the bool
            // as text, True or False.
            receiptResultDto.AdditionalData.Add(new KeyValueStruct
                { Key = "IsCopy", Value = receiptDto.IsCopy().ToString() });
            if (!string.IsNullOrWhiteSpace(fiscalizationControlCode))
            {
                receiptResultDto.AdditionalData.Add(
                    new KeyValueStruct().SetFiscalizationControlCode(fiscalizationControlCode));
            }
        }
        catch (Exception e)
        {
            Logger.Error(e, "Failed to print print receipt {0}", receiptDto.Dump());
            // A thrown print is reported to the fiscalization control handler with the exception
            // attached and refund false. Anything that handler throws ends the call.
            HandleIfPrintFailed(
                new ProcessPrintFailedRequest(fiscalizationControlCode, receiptDto,
                    receiptResultDto ?? new ReceiptResultDto(), false, e), receiptPrinter);
        }

        // A print that returns without throwing but reports failure goes through the same
        // handling, with no exception attached.
        if (!receiptResultDto.IsSuccess)
        {
            HandleIfPrintFailed(
                new ProcessPrintFailedRequest(fiscalizationControlCode, receiptDto, receiptResultDto, false, null), receiptPrinter);
        }

        // A MinValue print time means none was reported, so ITime's current time is used. Both
        // values are made unspecified kind.
        receiptResultDto.PrintTime = receiptResultDto.PrintTime == DateTime.MinValue
            ? _time.Now().ToUnspecified()
            : receiptResultDto.PrintTime.ToUnspecified();

        return receiptResultDto;
    }

    /// <summary>
    /// Only AggregateException is caught. It is logged, then its inner exception is rethrown when
    /// present so callers see the underlying error; otherwise the aggregate itself is rethrown.
    /// Other exceptions pass through unlogged.
    /// </summary>
    private void HandleIfPrintFailed(ProcessPrintFailedRequest processPrintFailedRequest, IReceiptPrinter receiptPrinter)
    {
        try
        {
            _fiscalizationControlHandler.Handle(processPrintFailedRequest, receiptPrinter);
        }
        catch (AggregateException e)
        {
            Logger.Error(e, "Failed to handle if print failed {0}", processPrintFailedRequest.Dump());
            if (e.InnerException is not null)
            {
                throw e.InnerException;
            }
            throw;
        }
    }

    /// <summary>
    /// Every call in this class passes refund as false. A null or blank ControlCode means nothing
    /// is attached to the receipt or result.
    /// </summary>
    private string? RegisterReceipt(PrintReceiptDto receiptDto, bool refund)
    {
        var receiptControlResult =
            _fiscalizationControlHandler.Register(new FiscalizationControlRequest(receiptDto, refund));
        return receiptControlResult.ControlCode;
    }
}
