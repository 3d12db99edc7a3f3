/*
 * Implements the receipt printer interface for this printer by building command lists with the
 * factory and running them with the sender. Most report operations first cancel any open receipt,
 * then read the device serial number, then send their commands and turn the integer status into a
 * result object. Status 0 means success, and -100 marks an exception thrown while sending. A
 * fiscal receipt reads a non-negative result as its receipt number and cancels the receipt when
 * the result is negative. Cancelling is best-effort: its failures are only logged.
 */
using System;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Wrappers;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using Quaratro.Common.Devices;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FP550;

[Device(
    DeviceKind.ReceiptPrinter,
    "DatecsFP550Printer",
    "Datecs FP550 printer",
    typeof(IReceiptPrinterSettings),
    typeof(IDatecsFP550PrinterSettings)
)]
public class DatecsFP550Printer : IDatecsFP550Printer
{
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    private readonly ITime _time;
    private readonly IDatecsFP550CommandSender _commandSender;
    private readonly IDatecsFP550CommandFactory _commandFactory;

    public DatecsFP550Printer(ITime time, IDatecsFP550CommandSender commandSender, IDatecsFP550CommandFactory commandFactory)
    {
        _time = time;
        _commandSender = commandSender;
        _commandFactory = commandFactory;
    }

    /// <summary>
    /// Reports that this printer cannot print receipt copies.
    /// </summary>
    public bool CanPrintCopy => false;

    /// <summary>
    /// Does not talk to the device; it always reports success.
    /// </summary>
    public bool Initialize()
    {
        return true;
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// Cancels any open receipt first; then any non-zero status, or an exception, makes the result
    /// false.
    /// </summary>
    public bool OpenCashDrawer()
    {
        Logger.Info("DatecsFP550Printer: Printing open cash drawer");
        CancelReceipt();
        try
        {
            int result = _commandSender.SendCommand(_commandFactory.CreateOpenCashDrawerCommand());
            if (result != 0)
            {
                Logger.Error("Error open cash drawer. Error code: {0}", result);
                return false;
            }
            return true;
        }
        catch (Exception e)
        {
            Logger.Error(e, "Error open cash drawer");
            return false;
        }
    }

    /// <summary>
    /// Unlike the other reports, it sends no cancel before the deposit.
    /// </summary>
    public ReportResultDto PrintCashDeposit(ReportDto report)
    {
        Logger.Info("Printing cash deposit");
        int status = 0;
        string errorMessage = "";
        // Called outside the try, so a failure to read the serial number propagates to the caller
        // instead of becoming an error result.
        string device = GetDeviceIdentity();
        try
        {
            status = _commandSender.SendCommand(_commandFactory.CreateCashDepositCommand(report));
        }
        catch (Exception e)
        {
            Logger.Error(e, "DatecsFP550Printer: Error printing cash deposit");
            // -100 marks an exception from sending, and the exception message is kept for the
            // status.
            status = -100;
            errorMessage = e.Message;
        }
        // A zero status gives a result with no printer status; any other status becomes an error
        // status carrying that code and message.
        return new ReportResultDto
        {
            PrintTime = GetPrintTime(),
            DeviceIdentity = device,
            ErrorOccurred = status != 0,
            OtherOperationInProgress = false,
            PrinterStatus = status == 0
                ? null
                : new DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto.PrinterStatusDto { ErrorMessage = errorMessage, ErrorCode = status }
        };
    }

    public ReportResultDto PrintCashState(ReportDto report)
    {
        Logger.Info("DatecsFP550Printer: Printing cash state");
        // An unfinished receipt is cancelled before the report is sent.
        CancelReceipt();
        int status = 0;
        string errorMessage = "";
        string device = GetDeviceIdentity();
        try
        {
            status = _commandSender.SendCommand(_commandFactory.CreateCashStateCommand());
        }
        catch (Exception e)
        {
            Logger.Error(e, "DatecsFP550Printer: Error printing cash state");
            status = -100;
            errorMessage = e.Message;
        }
        return new ReportResultDto
        {
            PrintTime = GetPrintTime(),
            DeviceIdentity = device,
            ErrorOccurred = status != 0,
            OtherOperationInProgress = false,
            PrinterStatus = status == 0
                ? null
                : new DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto.PrinterStatusDto { ErrorMessage = errorMessage, ErrorCode = status }
        };
    }

    public ReportResultDto PrintCashWithdraw(ReportDto report)
    {
        Logger.Info("DatecsFP550Printer: Printing cash withdraw");
        CancelReceipt();
        int status = 0;
        string errorMessage = "";
        string device = GetDeviceIdentity();
        try
        {
            status = _commandSender.SendCommand(_commandFactory.CreateCashWithdrawCommand(report));
        }
        catch (Exception e)
        {
            Logger.Error(e, "DatecsFP550Printer: Error printing cash withdraw");
            status = -100;
            errorMessage = e.Message;
        }
        return new ReportResultDto
        {
            PrintTime = GetPrintTime(),
            DeviceIdentity = device,
            ErrorOccurred = status != 0,
            OtherOperationInProgress = false,
            PrinterStatus = status == 0
                ? null
                : new DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto.PrinterStatusDto { ErrorMessage = errorMessage, ErrorCode = status }
        };
    }

    public ReportResultDto PrintDayReport(ReportDto report)
    {
        Logger.Info("DatecsFP550Printer: Printing day");
        CancelReceipt();
        int status = 0;
        string errorMessage = "";
        string device = GetDeviceIdentity();
        try
        {
            status = _commandSender.SendCommand(_commandFactory.CreateDayReportCommand());
        }
        catch (Exception e)
        {
            Logger.Error(e, "DatecsFP550Printer: Error printing day report");
            status = -100;
            errorMessage = e.Message;
        }
        return new ReportResultDto
        {
            PrintTime = GetPrintTime(),
            DeviceIdentity = device,
            ErrorOccurred = status != 0,
            OtherOperationInProgress = false,
            PrinterStatus = status == 0
                ? null
                : new DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto.PrinterStatusDto { ErrorMessage = errorMessage, ErrorCode = status }
        };
    }

    /// <summary>
    /// Here the serial number is read inside the try, so its failure yields an unsuccessful result
    /// rather than an exception.
    /// </summary>
    public ReceiptResultDto PrintReceipt(PrintReceiptDto printReceipt)
    {
        Logger.Info("DatecsFP550Printer: Printing receipt");
        try
        {
            string device = GetDeviceIdentity();
            int receiptNumber = _commandSender.SendCommand(_commandFactory.CreateReceiptCommand(printReceipt));
            // A negative value is a mapped error code, e.g. exit code 5 gives -1000005, and the
            // receipt that may still be open is cancelled.
            if (receiptNumber < 0)
            {
                CancelReceipt();
                return new ReceiptResultDto
                {
                    IsSuccess = false,
                    PrinterStatusDto = new DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto.PrinterStatusDto
                    {
                        ErrorMessage = $"DatecsFP550Printer: error {receiptNumber}"
                    }
                };
            }
            // The sender's value becomes a five-digit receipt number, e.g. exit code 1000042 maps
            // to 42 and is shown as "00042".
            return new ReceiptResultDto
            {
                IsSuccess = true,
                PrintTime = GetPrintTime(),
                ReceiptNumber = receiptNumber.ToString().PadLeft(5, '0'),
                TransactionId = printReceipt.TransactionId,
                DeviceIdentity = device
            };
        }
        catch (Exception e)
        {
            Logger.Error(e, "DatecsFP550Printer: Error printing fiscal receipt");
            return new ReceiptResultDto
            {
                IsSuccess = false,
                PrinterStatusDto = new DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto.PrinterStatusDto { ErrorMessage = e.Message }
            };
        }
    }

    /// <summary>
    /// Performs no device action; it only echoes the transaction id.
    /// </summary>
    public RepairReceiptResponseDto TryRepairReceipt(RepairReceiptRequestDto dto)
    {
        return new RepairReceiptResponseDto { TransactionId = dto.TransactionId };
    }

    public ReportResultDto PrintShiftReport(ReportDto report)
    {
        Logger.Info("DatecsFP550Printer: Printing shift report");
        CancelReceipt();
        int status = 0;
        string errorMessage = "";
        string device = GetDeviceIdentity();
        try
        {
            status = _commandSender.SendCommand(_commandFactory.CreateShiftReportCommand());
        }
        catch (Exception e)
        {
            Logger.Error(e, "DatecsFP550Printer: Error printing shift report");
            status = -100;
            errorMessage = e.Message;
        }
        return new ReportResultDto
        {
            PrintTime = GetPrintTime(),
            DeviceIdentity = device,
            ErrorOccurred = status != 0,
            OtherOperationInProgress = false,
            PrinterStatus = status == 0
                ? null
                : new DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto.PrinterStatusDto { ErrorMessage = errorMessage, ErrorCode = status }
        };
    }

    public ReportResultDto PrintUserConfirmation(ReportDto report)
    {
        Logger.Info("DatecsFP550Printer: Printing user confirmation");
        CancelReceipt();
        int status = 0;
        string errorMessage = "";
        string device = GetDeviceIdentity();
        try
        {
            status = _commandSender.SendCommand(_commandFactory.CreateUserConfirmationCommand(report));
        }
        catch (Exception e)
        {
            Logger.Error(e, "DatecsFP550Printer: Error printing user confirmation");
            status = -100;
            errorMessage = e.Message;
        }
        return new ReportResultDto
        {
            PrintTime = GetPrintTime(),
            DeviceIdentity = device,
            ErrorOccurred = status != 0,
            OtherOperationInProgress = false,
            PrinterStatus = status == 0
                ? null
                : new DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto.PrinterStatusDto { ErrorMessage = errorMessage, ErrorCode = status }
        };
    }

    /// <summary>
    /// Always reports fiscal mode without asking the device.
    /// </summary>
    public bool GetIsFiscalized()
    {
        return true;
    }

    /// <summary>
    /// The serial number is the mapped exit code of command 90, e.g. exit code 1012345 gives
    /// "12345"; zero or a negative value throws.
    /// </summary>
    public string GetDeviceIdentity()
    {
        int serialNumber = _commandSender.SendCommand(_commandFactory.CreateGetDeviceIdentityCommand());
        if (serialNumber > 0)
        {
            return serialNumber.ToString();
        }
        throw new Exception("Error getting serial number. Error code: " + serialNumber);
    }

    /// <summary>
    /// Prefers the printer status message and falls back to the result's error code when there is
    /// no status or message.
    /// </summary>
    public string CreateErrorCodeFromReceiptResult(ReceiptResultDto result)
    {
        return result.PrinterStatusDto?.ErrorMessage ?? result.ErrorCode;
    }

    /// <summary>
    /// Current time from the injected clock, converted by ToUnspecified before it goes into
    /// results.
    /// </summary>
    private DateTime GetPrintTime()
    {
        return _time.Now().ToUnspecified();
    }

    /// <summary>
    /// Best-effort: its status is ignored and exceptions are logged and swallowed, so it can run
    /// before each operation even when no receipt is open.
    /// </summary>
    private void CancelReceipt()
    {
        try
        {
            _commandSender.SendCommand(_commandFactory.CreateCancelReceiptCommand());
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "DatecsFP550Printer: Error canceling receipt");
        }
    }
}
