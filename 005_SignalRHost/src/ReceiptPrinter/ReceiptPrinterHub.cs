/*
 * Exposes receipt-printer operations to SignalR clients and routes each one through the shared
 * printer queue instead of calling the device directly. Each method that takes an argument first
 * rejects a null or blank one with an InvalidArgument device error. It then wraps the matching
 * handler call in a task that is created but not started, enqueues it under an operation id and
 * awaits it. The handler therefore runs only when the queue's monitor invokes that item, so the
 * monitor sets the pace of the calls, not the caller. Any failure while enqueuing or inside the
 * handler is logged and rethrown through CreateDeviceException with the thermal-printer prefix.
 */
using SignalRHost.TransactionTerminal;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using Microsoft.AspNetCore.SignalR;
using NLog;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using SignalRHost.Base;
using SignalRHost.ReceiptPrinter.Facade;
using SignalRHost.ReceiptPrinter.Handlers;

namespace SignalRHost.ReceiptPrinter;

/// <summary>
/// Registered through the container's attribute, with no lifetime set here, unlike the queue, which
/// is marked as a singleton.
/// </summary>
[DependencyAttribute]
public class ReceiptPrinterHub : Hub, IReceiptPrinterFacade, IDisposable
{
    /// <summary>
    /// Each public operation below uses exactly one of these handlers and calls no other method of
    /// the hub.
    /// </summary>
    private readonly IPrintReceiptHandler _printReceiptHandler;
    private readonly IPrintFiscalStateHandler _printFiscalStateHandler;
    private readonly ITryRepairReceiptHandler _tryRepairReceiptHandler;
    private readonly IPrintConfirmationHandler _printConfirmationHandler;
    private readonly IPrintCashWithdrawHandler _cashWithdrawHandler;
    private readonly IPrintCashDepositHandler _printCashDepositHandler;
    private readonly ICloseFiscalShiftHandler _closeFiscalShiftHandler;
    private readonly ICloseFiscalDayHandler _closeFiscalDayHandler;
    private readonly IRefundHandler _refundHandler;
    /// <summary>
    /// Every operation enqueues into this queue; the hub never starts the tasks itself, so they run
    /// only when the queue invokes their items.
    /// </summary>
    private readonly IReceiptPrinterQueue _receiptPrinterQueue;
    private readonly IGetReceiptAdditionalDataHandler _getReceiptAdditionalDataHandler;
    private readonly IGetIdentityHandler _getIdentityHandler;
    private readonly IOpenCashDrawerHandler _openCashDrawerHandler;
    private readonly ICheckIsFiscalizedHandler _checkIsFiscalizedHandler;
    private readonly IGetReceiptInfoHandler _getReceiptInfoHandler;
    private readonly ICheckIfCanPrintCopyHandler _checkIfCanPrintCopyHandler;
    /// <summary>
    /// Used only by PrintReceipt, to show an alert to the client when printing fails.
    /// </summary>
    private readonly IClientMessanger _clientMessanger;
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Stores the injected dependencies unchanged; none is checked for null, so a missing handler
    /// only surfaces as a failure inside its own queued task.
    /// </summary>
    public ReceiptPrinterHub(
        IPrintReceiptHandler printReceiptHandler,
        IPrintFiscalStateHandler printFiscalStateHandler,
        ITryRepairReceiptHandler tryRepairReceiptHandler,
        IPrintConfirmationHandler printConfirmationHandler,
        IPrintCashWithdrawHandler cashWithdrawHandler,
        IPrintCashDepositHandler printCashDepositHandler,
        ICloseFiscalShiftHandler closeFiscalShiftHandler,
        ICloseFiscalDayHandler closeFiscalDayHandler,
        IRefundHandler refundHandler,
        IReceiptPrinterQueue receiptPrinterQueue,
        IGetReceiptAdditionalDataHandler getReceiptAdditionalDataHandler,
        IGetIdentityHandler getIdentityHandler,
        IOpenCashDrawerHandler openCashDrawerHandler,
        ICheckIsFiscalizedHandler checkIsFiscalizedHandler,
        IGetReceiptInfoHandler getReceiptInfoHandler,
        ICheckIfCanPrintCopyHandler checkIfCanPrintCopyHandler,
        IClientMessanger clientMessanger)

    {
        _printReceiptHandler = printReceiptHandler;
        _printFiscalStateHandler = printFiscalStateHandler;
        _tryRepairReceiptHandler = tryRepairReceiptHandler;
        _printConfirmationHandler = printConfirmationHandler;
        _cashWithdrawHandler = cashWithdrawHandler;
        _printCashDepositHandler = printCashDepositHandler;
        _closeFiscalShiftHandler = closeFiscalShiftHandler;
        _closeFiscalDayHandler = closeFiscalDayHandler;
        _refundHandler = refundHandler;
        _receiptPrinterQueue = receiptPrinterQueue;
        _getReceiptAdditionalDataHandler = getReceiptAdditionalDataHandler;
        _getIdentityHandler = getIdentityHandler;
        _openCashDrawerHandler = openCashDrawerHandler;
        _checkIsFiscalizedHandler = checkIsFiscalizedHandler;
        _getReceiptInfoHandler = getReceiptInfoHandler;
        _checkIfCanPrintCopyHandler = checkIfCanPrintCopyHandler;
        _clientMessanger = clientMessanger;
    }

    /// <summary>
    /// Looks up extra key-value data for a payment. A blank key such as "  " fails before anything
    /// is queued; otherwise the payment key also serves as the queue operation id.
    /// </summary>
    public async Task<ICollection<KeyValueStruct>> GetReceiptAdditionalData(string paymentKey)
    {
        // This check is outside the try block, so its DeviceException keeps the InvalidArgument
        // code and is not converted again by the catch below.
        if (String.IsNullOrWhiteSpace(paymentKey))
        {
            Logger.Error("Argument paymentKey is null.");
            throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter, ErrorCodeEnum.InvalidArgument));
        }

        try
        {
            var request = new GetReceiptAdditionalDataRequest(paymentKey);

            // Built with the Task constructor rather than Task.Run, so the handler does not run
            // here; the await below simply waits until the queue invokes the item.
            var task = new Task<ICollection<KeyValueStruct>>(() =>
            {
                return _getReceiptAdditionalDataHandler.Handle(request);
            });
            // The queue logs this operation id when the item is added and again when it is
            // processed.
            _receiptPrinterQueue.Enqueue(new PrinterQueueItem<ICollection<KeyValueStruct>>(task, paymentKey));

            // If the handler throws, awaiting rethrows that exception, which lands in the catch
            // below.
            return await task;
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "ReceiptPrinterHub.GetReceiptAdditionalData.");
            // Every failure leaves as the result of CreateDeviceException with the same
            // thermal-printer prefix that the argument checks use.
            throw exception.CreateDeviceException(ErrorPrefixEnum.ThermalPrinter);
        }
    }

    /// <summary>
    /// Follows the same queue pattern, keyed by the repair request's TransactionId.
    /// </summary>
    public async Task<RepairReceiptResponseDto> TryRepairReceipt(RepairReceiptRequestDto dto)
    {
        if (dto == null)
        {
            Logger.Error("Argument dto is null.");
            throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter, ErrorCodeEnum.InvalidArgument));
        }
        try
        {
            var task = new Task<RepairReceiptResponseDto>(() =>
            {
                return _tryRepairReceiptHandler.Handle(dto);
            });
            _receiptPrinterQueue.Enqueue(new PrinterQueueItem<RepairReceiptResponseDto>(task, dto.TransactionId));

            return await task;
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "Exception occured when trying to repair the receipt");
            throw exception.CreateDeviceException(ErrorPrefixEnum.ThermalPrinter);
        }
    }

    /// <summary>
    /// Prints the fiscal-state report through the queue, using the report's TransactionId as the
    /// operation id.
    /// </summary>
    public async Task<ReportResultDto> PrintFiscalState(ReportDto report)
    {
        if (report == null)
        {
            Logger.Error("Argument report is null.");
            throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter, ErrorCodeEnum.InvalidArgument));
        }

        try
        {
            var task = new Task<ReportResultDto>(() =>
            {
                return _printFiscalStateHandler.Handle(report);
            });
            _receiptPrinterQueue.Enqueue(new PrinterQueueItem<ReportResultDto>(task, report.TransactionId));

            return await task;
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "Exception occured when printing the fiscal state");
            throw exception.CreateDeviceException(ErrorPrefixEnum.ThermalPrinter);
        }
    }

    /// <summary>
    /// Follows the same flow as PrintFiscalState, but calls the confirmation handler.
    /// </summary>
    public async Task<ReportResultDto> PrintConfirmation(ReportDto reportDto)
    {
        if (reportDto == null)
        {
            Logger.Error("Argument reportDto is null.");
            throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter, ErrorCodeEnum.InvalidArgument));
        }

        try
        {
            var task = new Task<ReportResultDto>(() =>
            {
                return _printConfirmationHandler.Handle(reportDto);
            });
            _receiptPrinterQueue.Enqueue(new PrinterQueueItem<ReportResultDto>(task, reportDto.TransactionId));

            return await task;
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "Exception occured when printing the confirmation");
            throw exception.CreateDeviceException(ErrorPrefixEnum.ThermalPrinter);
        }
    }

    /// <summary>
    /// Prints a sales receipt. Unlike the other operations, a failure here also pushes an alert
    /// with the exception message to the client before the exception is rethrown.
    /// </summary>
    public async Task<ReceiptResultDto> PrintReceipt(PrintReceiptDto receiptDto)
    {
        if (receiptDto == null)
        {
            Logger.Error("Argument receiptDto is null.");
            throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter, ErrorCodeEnum.InvalidArgument));
        }

        try
        {
            var task = new Task<ReceiptResultDto>(() =>
            {
                return _printReceiptHandler.Handle(receiptDto);
            });
            _receiptPrinterQueue.Enqueue(new PrinterQueueItem<ReceiptResultDto>(task, receiptDto.TransactionId));

            return await task;
        }
        catch (Exception exception)
        {
            // Dumps the whole receipt into the log so the failed content can be inspected;
            // receiptDto cannot be null here because of the check above.
            Logger.Error(exception, "Exception occured when printing the receipt. Receipt: {0}", receiptDto.Dump());

            // The alert goes out before the throw, so the client sees the message even though the
            // call then fails.
            _clientMessanger.Alert("Unhandled exception occurred during printing the receipt. Please contact the VelvoLix's support.\n\n" +
                                   $"{exception.Message}");

            throw exception.CreateDeviceException(ErrorPrefixEnum.ThermalPrinter);
        }
    }

    /// <summary>
    /// Takes no argument, so nothing is validated and a fixed string serves as the operation id.
    /// </summary>
    public async Task<string> GetIdentity()
    {
        try
        {
            var task = new Task<String>(() =>
            {
                return _getIdentityHandler.Handle();
            });
            _receiptPrinterQueue.Enqueue(new PrinterQueueItem<string>(task, "GetIdentity"));

            return await task;
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "Exception occured when getting the identity");
            throw exception.CreateDeviceException(ErrorPrefixEnum.ThermalPrinter);
        }
    }

    /// <summary>
    /// Both port methods return true at once, without queuing anything or calling any handler.
    /// </summary>
    [Obsolete("Printer port is still open.")]
    public async Task<bool> ClosePrinterPort()
    {
        // StartNew runs the trivial lambda on the thread pool; the result is always true.
        return await Task.Factory.StartNew(() => true); 
    }

    [Obsolete("Printer port is still open.")]
    public async Task<bool> OpenPrinterPort()
    {
        return await Task.Factory.StartNew(() => true);
    }
    
    /// <summary>
    /// Queues the cash-withdrawal report under its TransactionId.
    /// </summary>
    public async Task<ReportResultDto> PrintCashWithdraw(ReportDto report)
    {
        if (report == null)
        {
            Logger.Error("Argument report is null.");
            throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter, ErrorCodeEnum.InvalidArgument));
        }

        try
        {
            var task = new Task<ReportResultDto>(() =>
            {
                return _cashWithdrawHandler.Handle(report);
            });
            _receiptPrinterQueue.Enqueue(new PrinterQueueItem<ReportResultDto>(task, report.TransactionId));
           
            return await  task;
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "Exception occured when printing the cach withdraw");
            throw exception.CreateDeviceException(ErrorPrefixEnum.ThermalPrinter);
        }
    }
    
    /// <summary>
    /// Follows the same flow as PrintCashWithdraw, with the deposit handler.
    /// </summary>
    public async Task<ReportResultDto> PrintCashDeposit(ReportDto report)
    {
        if (report == null)
        {
            Logger.Error("Argument report is null.");
            throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter, ErrorCodeEnum.InvalidArgument));
        }

        try
        {
            var task = new Task<ReportResultDto>(() =>
            {
                return _printCashDepositHandler.Handle(report);
            });
            _receiptPrinterQueue.Enqueue(new PrinterQueueItem<ReportResultDto>(task, report.TransactionId));
           
            return await task;
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "Exception occured when printing the cach deposit");
            throw exception.CreateDeviceException(ErrorPrefixEnum.ThermalPrinter);
        }
    }
    
    /// <summary>
    /// Closes the fiscal shift; on failure the whole report is dumped into the log together with
    /// the exception.
    /// </summary>
    public async Task<ReportResultDto> CloseFiscalShift(ReportDto report)
    {
        if (report == null)
        {
            Logger.Error("Argument report is null.");
            throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter, ErrorCodeEnum.InvalidArgument));
        }

        try
        {
            var task = new Task<ReportResultDto>(() =>
            {
                return _closeFiscalShiftHandler.Handle(report);
            });
            _receiptPrinterQueue.Enqueue(new PrinterQueueItem<ReportResultDto>(task, report.TransactionId));

            return await task;
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "Exception occured when closing the fiscal shift. Report {0}", report.Dump());
            throw exception.CreateDeviceException(ErrorPrefixEnum.ThermalPrinter);
        }
    }

    /// <summary>
    /// Opens the cash drawer through the queue, so this request is dequeued only after any
    /// operation queued before it.
    /// </summary>
    public async Task<bool> OpenCashDrawer()
    {
        try
        {
            var task = new Task<bool>(() =>
            {
                return _openCashDrawerHandler.Handle();
            });
            _receiptPrinterQueue.Enqueue(new PrinterQueueItem<bool>(task, "OpenCashDrawer"));

            return await task;
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "Exception occured when closing the fiscal shift");
            throw exception.CreateDeviceException(ErrorPrefixEnum.ThermalPrinter);
        }
    }
    
    /// <summary>
    /// The handler itself returns the day-close result type, so the extra flag is set by the
    /// handler and not by this method.
    /// </summary>
    public async Task<CloseFiscalDayResultDto> CloseFiscalDay(ReportDto report)
    {
        if (report == null)
        {
            Logger.Error("Argument report is null.");
            throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter, ErrorCodeEnum.InvalidArgument));
        }

        try
        {
            var task = new Task<CloseFiscalDayResultDto>(() =>
            {
                return _closeFiscalDayHandler.Handle(report);
            });
            _receiptPrinterQueue.Enqueue(new PrinterQueueItem<CloseFiscalDayResultDto>(task, report.TransactionId));
            return await task;
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "Exception occured when closing the fiscal day. Report {0}", report.Dump());
            throw exception.CreateDeviceException(ErrorPrefixEnum.ThermalPrinter);
        }
    }
    
    /// <summary>
    /// Prints a refund through the refund handler; unlike PrintReceipt, it sends no client alert on
    /// failure.
    /// </summary>
    public async Task<ReceiptResultDto> PrintRefund(PrintReceiptDto receiptDto)
    {
        if (receiptDto == null)
        {
            Logger.Error("Argument receiptDto is null.");
            throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter, ErrorCodeEnum.InvalidArgument));
        }

        try
        {
            var task = new Task<ReceiptResultDto>(() =>
            {
                return _refundHandler.Handle(receiptDto);
            });
            _receiptPrinterQueue.Enqueue(new PrinterQueueItem<ReceiptResultDto>(task, receiptDto.TransactionId));
           
            return await task;
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "Exception occured when print the refund. Receipt {0}", receiptDto.Dump());
            throw exception.CreateDeviceException(ErrorPrefixEnum.ThermalPrinter);
        }
    }
    
    /// <summary>
    /// Returns the fiscalization check result; it is queued like a print job and keyed by a fixed
    /// string.
    /// </summary>
    public async Task<bool> CheckIsFiscalized()
    {
        try
        {
            var task = new Task<bool>(() =>
            {
                return _checkIsFiscalizedHandler.Handle();
            });
            _receiptPrinterQueue.Enqueue(new PrinterQueueItem<bool>(task, "CheckIsFiscalized"));
            return await task;
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "Exception occured when checking if fiscalized.");
            throw exception.CreateDeviceException(ErrorPrefixEnum.ThermalPrinter);
        }
    }

    /// <summary>
    /// Same flow as CheckIsFiscalized, using the copy-check handler.
    /// </summary>
    public async Task<bool> CanPrintCopy()
    {
        try
        {
            var task = new Task<bool>(() =>
            {
                return _checkIfCanPrintCopyHandler.Handle();
            });
            _receiptPrinterQueue.Enqueue(new PrinterQueueItem<bool>(task, "CanPrintCopy"));
            return await task;
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "Exception occured when checking if can print copy.");
            throw exception.CreateDeviceException(ErrorPrefixEnum.ThermalPrinter);
        }
    }

    /// <summary>
    /// Fetches receipt information by payment key, with the same blank-key check and payment-key
    /// operation id as GetReceiptAdditionalData.
    /// </summary>
    public async Task<ReceiptInfoDto> GetReceiptInfo(string paymentKey)
    {
        if (String.IsNullOrWhiteSpace(paymentKey))
        {
            Logger.Error("Argument paymentKey is null.");
            throw new DeviceException(ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter, ErrorCodeEnum.InvalidArgument));
        }

        try
        {
            var request = new GetReceiptInfoRequest(paymentKey);

            var task = new Task<ReceiptInfoDto>(() =>
            {
                return _getReceiptInfoHandler.Handle(request);
            });
            _receiptPrinterQueue.Enqueue(new PrinterQueueItem<ReceiptInfoDto>(task, paymentKey));

            return await task;
        }
        catch (Exception exception)
        {
            Logger.Error(exception, "Exception occurred when getting receipt info");
            throw exception.CreateDeviceException(ErrorPrefixEnum.ThermalPrinter);
        }
    }
}
