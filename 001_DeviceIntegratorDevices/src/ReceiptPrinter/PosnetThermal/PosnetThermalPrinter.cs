/*
 * Drives a serial-port receipt printer by forwarding each print, drawer and query call to the
 * printer provider, using the port number that Initialize stores. Initialize must succeed before
 * any other call: it resolves and opens the port, starts port monitoring, prepares a one-time
 * fiscal-status query and starts a background protocol check. Every print operation runs through
 * PrintWrapper, which turns printer errors into DeviceException carrying a mapped error code.
 * Dispose and the finalizer stop monitoring, close the connection and clear the stored port and
 * fiscal state.
 */
using System;
using System.Threading.Tasks;
using Quaratro.Common;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Exceptions;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Devices;
using DeviceIntegrator.Infrastructure.SerialPort;
using DeviceIntegrator.Infrastructure.Wrappers;
using NLog;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal;

[Device(Quaratro.Common.Devices.DeviceKind.ReceiptPrinter, DeviceKey, "POSNET Thermal", typeof(IReceiptPrinterSettings), typeof(IPosnetThermalPrinterSettings))]
public class PosnetThermalPrinter(
    IReceiptPrinterSettings receiptPrinterSettings,
    IPosnetThermalPrinterSettings posnetThermalPrinterSettings,
    IPosnetReceiptPrinterProvider receiptPrinterProvider,
    IPrinterConnectionProvider printerConnectionProvider,
    ITime time,
    IComPortInfoProvider comPortInfoProvider,
    IDeviceMetadataProvider deviceMetadataProvider,
    IPosnetVatRatesUpdater vatRatesUpdater,
    ISerialPortMonitor serialPortMonitor
    )
    : IPosnetThermalPrinter
{
    /// <summary>
    /// The same key registers the device in the attribute and is compared with the selected-printer
    /// setting in IsPosnetSelected.
    /// </summary>
    private const string DeviceKey = "PosnetThermalPrinter";
    
    /// <summary>
    /// Stays null until Initialize parses the port. Every provider call reads .Value, so any call
    /// made before a successful Initialize, or after Dispose, throws InvalidOperationException.
    /// </summary>
    private int? _serialPortNumber;
    /// <summary>
    /// Created only after the port opens, so the device is queried at most once, on the first
    /// GetIsFiscalized call.
    /// </summary>
    private AtomicLazy<bool> _isFiscalized;

    private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
    
    private bool IsPosnetSelected()
    {
        // The comparison ignores case, so a setting that differs from the key only in letter case
        // still selects this printer.
        return string.Equals(DeviceKey, receiptPrinterSettings.SelectedPrinter, StringComparison.InvariantCultureIgnoreCase);
    }

    public bool CanPrintCopy => false;

    public bool GetIsFiscalized()
    {
        // When the setting is off, the printer is reported as fiscalized without asking the
        // device. When it is on and Initialize has not run, the null lazy gives false.
        if (!posnetThermalPrinterSettings.IsFiscalized) return true;
        return _isFiscalized?.Value ?? false;
    }

    public string GetDeviceIdentity()
    {
        // CheckPrinterProtocol reaches this through GetDeviceIdentityOrDefault, which catches any
        // failure here.
        return receiptPrinterProvider.GetDeviceIdentity(_serialPortNumber.Value);
    }

    public IPosnetThermalPrinter GetVirtualDevice()
    {
        return new VirtualPosnetThermal(time);
    }

    public bool OpenCashDrawer()
    {
        return receiptPrinterProvider.OpenCashDrawer(_serialPortNumber.Value);
    }

    public ReportResultDto PrintCashDeposit(ReportDto report)
    {
        return PrintWrapper(() =>
            receiptPrinterProvider.PrintCashDeposit(_serialPortNumber.Value, report));
    }

    public ReportResultDto PrintCashState(ReportDto report)
    {
        return PrintWrapper(() =>
            receiptPrinterProvider.PrintCashState(_serialPortNumber.Value, report));
    }

    public ReportResultDto PrintCashWithdraw(ReportDto report)
    {
        return PrintWrapper(() =>
            receiptPrinterProvider.PrintCashWithdraw(_serialPortNumber.Value, report));
    }

    public ReportResultDto PrintDayReport(ReportDto report)
    {
        var result = PrintWrapper(() =>
            receiptPrinterProvider.PrintDayReport(_serialPortNumber.Value, report));

        // VAT rates are updated for report.Date only after a successful report and only when both
        // vendor flags in the settings are false. A failed print throws from PrintWrapper, so no
        // update happens.
        if (result.IsSuccess && !posnetThermalPrinterSettings.IsNovitus && !posnetThermalPrinterSettings.IsEmar)
        {
            vatRatesUpdater.UpdateVatRates(new UpdateVatRatesRequest(report.Date, _serialPortNumber.Value));
        }

        return result;
    }


    public ReceiptResultDto PrintReceipt(PrintReceiptDto printReceipt)
    {
        return PrintWrapper(() =>
        {
            // THERMAL protokół nie radzi sobie z długimi nazwami produktów - dodatkowo wynajduje sobie znaki zajmujące dodatkowe miejsce,
            // co powoduje, że nawet przy nazwach o wielkości 40 znaków, nie drukuje się cały paragon.

            foreach (var receiptLine in printReceipt.Lines)
            {
                // Names longer than 40 characters are cut in place, which changes the caller's
                // DTO. For example, a 55-character name keeps only its first 40 characters. Null
                // or whitespace names are left as they are.
                if (!string.IsNullOrWhiteSpace(receiptLine.Name)
                    && receiptLine.Name.Length > 40)
                {
                    receiptLine.Name = receiptLine.Name[..40];
                }
            }

            // The last argument is true only for the OpenNew connection mode.
            return receiptPrinterProvider.PrintReceipt(
                _serialPortNumber.Value, 
                printReceipt, 
                printReceipt.ConnectionMode == PrintReceiptDto.SerialConnectionMode.OpenNew);
        });
    }

    public RepairReceiptResponseDto TryRepairReceipt(RepairReceiptRequestDto dto)
    {
        return PrintWrapper(() =>
            receiptPrinterProvider.TryRepairReceipt(dto, _serialPortNumber.Value));
    }

    public ReportResultDto PrintShiftReport(ReportDto report)
    {
        return PrintWrapper(() =>
            receiptPrinterProvider.PrintShiftReport(_serialPortNumber.Value, report));
    }

    public ReportResultDto PrintUserConfirmation(ReportDto report)
    {
        return PrintWrapper(() =>
            receiptPrinterProvider.PrintUserConfirmation(_serialPortNumber.Value, report));
    }


    ~PosnetThermalPrinter()
    {
        // Performs the same cleanup as Dispose for instances that were never disposed.
        serialPortMonitor?.Dispose();
        _isFiscalized = null;
        printerConnectionProvider.Dispose();
        _serialPortNumber = null;
    }

    public void Dispose()
    {
        serialPortMonitor?.Dispose();
        _isFiscalized = null;
        printerConnectionProvider.Dispose();
        _serialPortNumber = null;
    }

    public bool Initialize()
    {
        // Returns false before touching any port when another printer is selected.
        if (!IsPosnetSelected())
        {
            return false;
        }

        var comInfo = comPortInfoProvider.GetInfoForDevice(deviceMetadataProvider.GetMetadataFor(GetType()), posnetThermalPrinterSettings.Port,
            posnetThermalPrinterSettings.IsUsingFixedPort);

        if (comInfo is null)
        {
            Logger.Info("COM port info is null. Cannot initialize PosnetThermalPrinter");
            return false;
        }

        try
        {
            // The port name is requested in numeric form. If parsing fails, the catch below logs
            // the error, Initialize returns false and the port number stays unset.
            _serialPortNumber = int.Parse(comPortInfoProvider.GetSerialPortFromName(comInfo, asInt: true));
                
            var port = printerConnectionProvider.Connect(_serialPortNumber.Value);

            // This pattern rejects both a null port and a port that is not open.
            if (port is not { IsOpen: true })
            {
                Logger.Error("Failed to open PosnetThermalPrinter port {0} ({1}).", _serialPortNumber.Value, comInfo.Dump());
                return false;
            }
                
            serialPortMonitor.StartMonitoring(port);
                
            Logger.Info("PosnetThermalPrinter has been initialized.");

            // Built after the connection so that the deferred query has a valid port number.
            _isFiscalized = new AtomicLazy<bool>(() => receiptPrinterProvider.GetIsFiscalized(_serialPortNumber.Value));

            // This runs without being awaited, so Initialize returns true before the protocol
            // check ends. The check logs its own failures.
            Task.Factory.StartNew(CheckPrinterProtocol);
                
            return true;
        }
        catch (Exception e)
        {
            Logger.Error(e, "Exception occurred on posnet thermal printer initialization");
            return false;
        }
    }

    /// <summary>
    /// Runs a provider call. A PrinterException, thrown directly or nested one level as an
    /// InnerException, becomes a DeviceException whose code comes from the printer status. Any
    /// other exception is rethrown unchanged by the bare throw, which keeps its stack trace.
    /// </summary>
    private TOutput PrintWrapper<TOutput>(Func<TOutput> printAction)
    {
        DeviceException HandlePrinterException(PrinterException pex)
        {
            Logger.Error(pex, "ReceiptPrinterHub.PrintReceipt:: {0}", pex.Message);
            // The status is wrapped in a ReceiptResultDto only so that the receipt-result error
            // mapping can be reused.
            var receiptResultDto = new ReceiptResultDto() { PrinterStatusDto = pex.PrinterStatusDto };
            return new DeviceException(CreateErrorCodeFromReceiptResult(receiptResultDto));
        }
        try
        {
            return printAction.Invoke();
        }
        catch (PrinterException pex)
        {
            throw HandlePrinterException(pex);
        }
        catch (Exception ex)
        {
            if (ex.InnerException is PrinterException printerEx)
            {
                throw HandlePrinterException(printerEx);
            }
            throw;
        }
    }

    /// <summary>
    /// Rozpoznanie poprawnego protokołu komunikacji z drukarką, uzależnione od opcji drukarki
    /// </summary>
    private void CheckPrinterProtocol()
    {
        // A non-empty identity means the current protocol already answers, so no switch is
        // attempted.
        if(!string.IsNullOrWhiteSpace(GetDeviceIdentityOrDefault()))
        {
            return;
        }

        Logger.Debug("Testowe wywołanie protokołem POSNET.");
        try
        {
            // This opens a second connection through the provider on the same stored port number.
            var port = printerConnectionProvider.Connect(_serialPortNumber.Value);
            PosnetCommand res = new PosnetCommand("scnt");
            PosnetCommandHelper.Send(port, res);
            PosnetCommandHelper.Read(port);

            // Only the seventh response entry, after its first two characters, is checked. An
            // empty value ends the check without a switch. A short response throws an index
            // exception, which the outer catch logs.
            if (string.IsNullOrWhiteSpace(res.Response[6][2..]))
            {
                return;
            }
            try
            {
                Logger.Debug("Protokół POSNET został poprawnie obsłużony. Zmiana protokołu drukarki na THERMAL.");
                // The switch command is sent only after the first command returned a non-empty
                // value in that entry.
                res = new PosnetCommand("protoswitch");
                PosnetCommandHelper.Send(port, res);
                PosnetCommandHelper.Read(port);
            }
            catch (Exception exc1)
            {
                Logger.Error(exc1, "Błąd zmiany protokołu drukarki POSNET -> THERMAL");
                return;
            }
        }
        catch (Exception exc2)
        {
            Logger.Error(exc2, "Błąd wywołania komendy protokołem POSNET.");
            return;
        }
    }

    /// <summary>
    /// Every failure becomes an empty string, which CheckPrinterProtocol treats as an unanswered
    /// identity query.
    /// </summary>
    private string GetDeviceIdentityOrDefault()
    {
        try
        {
            return GetDeviceIdentity();
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Błąd wywołania komendy protokołem THERMAL.");
            return string.Empty;
        }
    }

    public string CreateErrorCodeFromReceiptResult(ReceiptResultDto result)
    {
        // The mapping is delegated to the thermal-printer error codes. It is public so that
        // PrintWrapper and outside callers produce the same codes.
        return ErrorCodes.ThermalPrinter.CreateFromReceiptResult(result);
    }
}
