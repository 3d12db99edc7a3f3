/*
 * Runs operations on a fiscal receipt printer reached over a serial port, by handing each step to
 * separate providers for connection, receipt printing, reports, print time, device identity and
 * stored receipt records. Each printing, report or cash drawer method first claims a busy flag
 * under a lock. It then connects to the port, runs the device call and copies the print time and
 * device identity onto the result. The flag is cleared in a finally block. A call that finds the
 * flag already set returns a busy result at once instead of waiting, while GetIsFiscalized and
 * GetDeviceIdentity never look at the flag.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.LocalDB;
using DeviceIntegrator.Infrastructure.SerialPort;
using NLog;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal;

[Dependency]
public class PosnetReceiptPrinterProvider : IPosnetReceiptPrinterProvider
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Static, so it is shared by every instance; it guards only the reads and writes of the flag,
    /// while the slow device calls run outside it, so a busy check never blocks behind a print.
    /// </summary>
    private static readonly object SyncRoot = new object();
    private readonly IPrinterConnectionProvider _printerConnectionProvider;
    private readonly IPosnetReceiptPrintingProvider _receiptPrintingProvider;
    private readonly IPrintingTimeProvider _printingTimeProvider;
    private readonly IPrinterIdentityProvider _printerIdentityProvider;
    private readonly IReportProvider _reportProvider;
    private readonly IPrintReceiptDbService _printReceiptDbService;
    /// <summary>
    /// Per instance; true from the moment a guarded method claims the printer until that method's
    /// finally block resets it.
    /// </summary>
    private bool _isOperationInProgress;

    public PosnetReceiptPrinterProvider(IPrinterConnectionProvider printerConnectionProvider, IPosnetReceiptPrintingProvider receiptPrintingProvider, IPrintingTimeProvider printingTimeProvider, IPrinterIdentityProvider printerIdentityProvider, IReportProvider reportProvider, IPrintReceiptDbService printReceiptDbService)
    {
        _printerConnectionProvider = printerConnectionProvider;
        _receiptPrintingProvider = receiptPrintingProvider;
        _printingTimeProvider = printingTimeProvider;
        _printerIdentityProvider = printerIdentityProvider;
        _reportProvider = reportProvider;
        _printReceiptDbService = printReceiptDbService;
    }

    /// <summary>
    /// Connects and queries without checking or setting the busy flag, so it can run while a
    /// guarded operation is using the same printer.
    /// </summary>
    public bool GetIsFiscalized(int port)
    {
        var serialPort = _printerConnectionProvider.Connect(port);
        return _receiptPrintingProvider.GetIsFiscalized(serialPort);
    }

    public string GetDeviceIdentity(int port)
    {
        var serialPort = _printerConnectionProvider.Connect(port);
        return _printerIdentityProvider.GetDeviceIdentity(serialPort);
    }

    /// <summary>
    /// Returns false only when another operation holds the flag; errors from connecting or opening
    /// the drawer propagate after the flag is cleared, and otherwise the result is true.
    /// </summary>
    public bool OpenCashDrawer(int port, bool openPort = true)
    {
        lock (SyncRoot)
        {
            if (_isOperationInProgress)
            {
                Logger.Warn("Trwa inne operacja na drukarce. Wywołanie przerwane.");
                return false;
            }

            // Setting the flag inside the same lock as the check makes check-and-claim atomic, so
            // two callers cannot both pass the test.
            _isOperationInProgress = true;
        }

        // The early busy return sits before this try, so its finally never clears a flag that
        // belongs to the other caller.
        try
        {
            var serialPort = GetPort(port);
            _receiptPrintingProvider.OpenCashDrawer(serialPort);
        }
        finally
        {
            // Without this reset, a single exception from Connect or the device would leave every
            // later guarded call refused.
            lock (SyncRoot)
            {
                _isOperationInProgress = false;
            }
        }

        return true;
    }

    public ReceiptResultDto PrintReceipt(int port, PrintReceiptDto printReceiptDto, bool openPort = true, bool isFiscalReceipt = true)
    {
        lock (SyncRoot)
        {
            if (_isOperationInProgress)
            {
                Logger.Warn("Trwa inne operacja na drukarce. Wywołanie przerwane.");
                return new ReceiptResultDto { IsSuccess = false, OtherOperationInProgress = true };
            }

            _isOperationInProgress = true;
        }

        try
        {
            var serialPort = GetPort(port);
            // The receipt provider also receives the connection provider, and the request's
            // TransactionId is copied onto the result so the caller can match them.
            var result = _receiptPrintingProvider.PrintReceipt(serialPort, printReceiptDto, _printerConnectionProvider);
            result.TransactionId = printReceiptDto.TransactionId;

            // The receipt has already been printed at this point; if reading the time or identity
            // fails, the transaction is passed to SetReceiptInfoAsNotFinished before the exception
            // is rethrown.
            try
            {
                result.PrintTime = _printingTimeProvider.GetPrintTime(serialPort);
                result.DeviceIdentity = _printerIdentityProvider.GetDeviceIdentity(serialPort);
            }
            catch
            {
                _printReceiptDbService.SetReceiptInfoAsNotFinished(printReceiptDto.TransactionId);
                // A bare throw keeps the original stack trace, and the outer finally still clears
                // the busy flag.
                throw;
            }

            return result;
        }
        finally
        {
            lock (SyncRoot)
            {
                _isOperationInProgress = false;
            }
        }
    }

    public RepairReceiptResponseDto TryRepairReceipt(RepairReceiptRequestDto dto, int port, bool openPort = true)
    {
        lock (SyncRoot)
        {
            if (_isOperationInProgress)
            {
                Logger.Warn("Trwa inne operacja na drukarce. Wywołanie przerwane.");
                // The busy response carries the request's TransactionId so the caller can tell
                // which repair was refused.
                return new RepairReceiptResponseDto { IsSuccess = false, TransactionId = dto.TransactionId,  OtherOperationInProgress = true};
            }

            _isOperationInProgress = true;
        }

        try
        {
            var serialPort = GetPort(port);

            // A null port gives a failure without OtherOperationInProgress, which separates "no
            // connection" from "printer busy".
            if (serialPort == null)
                return new RepairReceiptResponseDto { IsSuccess = false, TransactionId = dto.TransactionId };

            return _receiptPrintingProvider.TryRepairReceipt(dto, serialPort);
        }
        finally
        {
            lock (SyncRoot)
            {
                _isOperationInProgress = false;
            }
        }
    }

    public ReportResultDto PrintDayReport(int port, ReportDto report, bool openPort = true)
    {
        // LockOperation returns null once this call owns the flag, and a busy result otherwise,
        // which is returned before the try.
        var checkLockOperationResult = LockOperation();
        if (checkLockOperationResult != null) return checkLockOperationResult;

        try
        {
            var serialPort = GetPort(port);

            Logger.Debug("Wydruk raportu zmianowego.");
            // The shift report is printed first, and the day report runs only if it succeeds.
            var shiftResult = _reportProvider.PrintShiftReport(serialPort, report);

            if (shiftResult.ErrorOccurred)
            {
                Logger.Warn("Wystapil blad przy drukowaniu raportu zmianowego. Raport dobowy nie bedzie drukowany.");
                // On error the shift result is returned as it is, without print time or device
                // identity being read.
                return shiftResult;
            }

            Logger.Debug("Wydruk raportu dobowego.");
            var result = _reportProvider.PrintDayReport(serialPort, report);
            // Time and identity are read only after the day report, so a successful result
            // describes that second print, not the shift report.
            result.PrintTime = _printingTimeProvider.GetPrintTime(serialPort);
            result.DeviceIdentity = _printerIdentityProvider.GetDeviceIdentity(serialPort);
            return result;
        }
        finally
        {
            lock (SyncRoot)
            {
                _isOperationInProgress = false;
            }
        }
    }

    /// <summary>
    /// The same claim, print and enrich pattern as the day report, but with a single shift report.
    /// </summary>
    public ReportResultDto PrintShiftReport(int port, ReportDto report, bool openPort = true)
    {
        var checkLockOperationResult = LockOperation();
        if (checkLockOperationResult != null) return checkLockOperationResult;

        try
        {
            var serialPort = GetPort(port);

            var result = _reportProvider.PrintShiftReport(serialPort, report);
            result.PrintTime = _printingTimeProvider.GetPrintTime(serialPort);
            result.DeviceIdentity = _printerIdentityProvider.GetDeviceIdentity(serialPort);
            return result;
        }
        finally
        {
            lock (SyncRoot)
            {
                _isOperationInProgress = false;
            }
        }
    }

    public ReportResultDto PrintUserConfirmation(int port, ReportDto report, bool openPort = true)
    {
        var checkLockOperationResult = LockOperation();
        if (checkLockOperationResult != null) return checkLockOperationResult;

        try
        {
            var serialPort = GetPort(port);

            var result = _reportProvider.PrintUserConfirmation(serialPort, report);
            // This method reads identity before time, unlike the other report methods; both come
            // from the same connected port.
            result.DeviceIdentity = _printerIdentityProvider.GetDeviceIdentity(serialPort);
            result.PrintTime = _printingTimeProvider.GetPrintTime(serialPort);
            return result;
        }
        finally
        {
            lock (SyncRoot)
            {
                _isOperationInProgress = false;
            }
        }
    }

    /// <summary>
    /// Follows the single-report pattern: claim the flag, connect, print, then attach time and
    /// identity.
    /// </summary>
    public ReportResultDto PrintCashState(int port, ReportDto report, bool openPort = true)
    {
        var checkLockOperationResult = LockOperation();
        if (checkLockOperationResult != null) return checkLockOperationResult;

        try
        {
            var serialPort = GetPort(port);

            var result = _reportProvider.PrintCashState(serialPort, report);
            result.PrintTime = _printingTimeProvider.GetPrintTime(serialPort);
            result.DeviceIdentity = _printerIdentityProvider.GetDeviceIdentity(serialPort);
            return result;
        }
        finally
        {
            lock (SyncRoot)
            {
                _isOperationInProgress = false;
            }
        }
    }

    /// <summary>
    /// Same single-report pattern, using the provider's cash withdraw print.
    /// </summary>
    public ReportResultDto PrintCashWithdraw(int port, ReportDto report, bool openPort = true)
    {
        var checkLockOperationResult = LockOperation();
        if (checkLockOperationResult != null) return checkLockOperationResult;

        try
        {
            var serialPort = GetPort(port);

            var result = _reportProvider.PrintCashWithdraw(serialPort, report);
            result.PrintTime = _printingTimeProvider.GetPrintTime(serialPort);
            result.DeviceIdentity = _printerIdentityProvider.GetDeviceIdentity(serialPort);
            return result;
        }
        finally
        {
            lock (SyncRoot)
            {
                _isOperationInProgress = false;
            }
        }
    }

    /// <summary>
    /// Same single-report pattern, using the provider's cash deposit print.
    /// </summary>
    public ReportResultDto PrintCashDeposit(int port, ReportDto report, bool openPort = true)
    {
        var checkLockOperationResult = LockOperation();
        if (checkLockOperationResult != null) return checkLockOperationResult;

        try
        {
            var serialPort = GetPort(port);

            var result = _reportProvider.PrintCashDeposit(serialPort, report);
            result.PrintTime = _printingTimeProvider.GetPrintTime(serialPort);
            result.DeviceIdentity = _printerIdentityProvider.GetDeviceIdentity(serialPort);
            return result;
        }
        finally
        {
            lock (SyncRoot)
            {
                _isOperationInProgress = false;
            }
        }
    }

    /// <summary>
    /// Every guarded method connects through this wrapper, while GetIsFiscalized and
    /// GetDeviceIdentity call Connect directly.
    /// </summary>
    private ISerialPort GetPort(int port)
    {
        return _printerConnectionProvider.Connect(port);
    }

    /// <summary>
    /// Holds the same check-and-claim as the inline blocks for the report methods. The busy result
    /// sets only OtherOperationInProgress, and a null return obliges the caller to clear the flag
    /// in its finally block.
    /// </summary>
    private ReportResultDto LockOperation()
    {
        lock (SyncRoot)
        {
            if (_isOperationInProgress)
            {
                Logger.Warn("Trwa inne operacja na drukarce. Wywołanie przerwane.");
                return new ReportResultDto { OtherOperationInProgress = true };
            }

            _isOperationInProgress = true;
        }

        return null;
    }
}
