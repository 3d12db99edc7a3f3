/*
 * Connects the receipt-printer device contract to a FiscalWire channel. Each print operation asks
 * an injected command factory to build its commands, hands them to the communicator, and turns the
 * outcome into a result DTO. Report operations send a single command. Receipts combine sale and
 * payment commands into one batch, then parse the response file named in the outcome to get the
 * receipt number and print time. Report and receipt calls store the printer serial number from the
 * outcome in DeviceIdentity, and later results read it back through GetDeviceIdentity. Exceptions
 * are caught and turned into error results instead of being rethrown.
 */
using Quaratro.Common.Devices;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.Errors;
using DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire;
using DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.CommandFactories;
using DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.Connection;
using DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.ResponseParsers;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Validation;
using DeviceIntegrator.Infrastructure.Wrappers;
using NLog;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs;

/// <summary>
/// Represents a printer for Fiscal Wire Datecs Romania.
/// </summary>
[Device(
    DeviceKind.ReceiptPrinter,
    "FiscalWireDatecsRomaniaPrinter",
    "Fiscalwire Datecs Romania printer",
    typeof(IReceiptPrinterSettings),
    typeof(IFiscalWireResidentSettings),
    typeof(IFiscalWireNonResidentSettings),
    typeof(IPaymentMethodSettings),
    typeof(ICommandFilesSettings),
    typeof(IAnswerFileArchiverSettings)
)
]
public class FiscalWireDatecsRomaniaPrinter : IFiscalWireDatecsRomaniaPrinter
{
    /// <summary>
    /// A single logger shared by all instances of this class; each operation logs its start, its
    /// end and any failure through it.
    /// </summary>
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// The only route to the device. Report methods call SendCommand with one command, and
    /// PrintReceipt calls SendCommandsBatch with the whole receipt.
    /// </summary>
    private readonly IFiscalWireCommunicator _fiscalWireCommunicator;
    /// <summary>
    /// Used only after a valid receipt batch. It reads the response file whose path comes back in
    /// the batch outcome.
    /// </summary>
    private readonly IFiscalWireResponseNrbParser _fiscalWireResponseNrbParser;
    private readonly ISaleCommandFactory _saleCommandFactory;
    private readonly IPaymentCommandFactory _paymentCommandFactory;
    private readonly IPrintDayReportCommandFactory _printDayReportCommandFactory;
    private readonly IPrintShiftReportCommandFactory _printShiftReportCommandFactory;
    private readonly ICashOutSumsCommandFactory _cashOutSumsCommandFactory;
    private readonly ICashInSumsCommandFactory _cashInSumsCommandFactory;
    /// <summary>
    /// Supplies the PrintTime of report results, so that time comes from the local clock, not from
    /// the printer.
    /// </summary>
    private readonly ITime _time;

    /// <summary>
    /// Stays null until an operation stores a serial number. While it is null the property getter
    /// substitutes a fixed fallback.
    /// </summary>
    string _deviceIdentity;

    public string DeviceIdentity
    {
        // Callers never get null here, even before any device response has been seen.
        get => _deviceIdentity ?? "000000";
        set
        {
            // Storing happens when the current value is blank or differs from the new one. An
            // equal value would change nothing anyway, so the net effect is a plain assignment. A
            // null value is stored too, which makes the getter return the fallback again.
            if (string.IsNullOrWhiteSpace(_deviceIdentity) || value != _deviceIdentity)
            {
                _deviceIdentity = value;
            }
        }
    }

    public FiscalWireDatecsRomaniaPrinter(
        IFiscalWireCommunicator fiscalWireCommunicator,
        IFiscalWireResponseNrbParser fiscalWireResponseNrbParser,
        ISaleCommandFactory saleCommandFactory,
        IPaymentCommandFactory paymentCommandFactory,
        IPrintDayReportCommandFactory printDayReportCommandFactory,
        IPrintShiftReportCommandFactory printShiftReportCommandFactory,
        ICashOutSumsCommandFactory cashOutSumsCommandFactory,
        ICashInSumsCommandFactory cashInSumsCommandFactory,
        ITime time
    )
    {
        _fiscalWireCommunicator = fiscalWireCommunicator;
        _fiscalWireResponseNrbParser = fiscalWireResponseNrbParser;
        _saleCommandFactory = saleCommandFactory;
        _paymentCommandFactory = paymentCommandFactory;
        _printDayReportCommandFactory = printDayReportCommandFactory;
        _printShiftReportCommandFactory = printShiftReportCommandFactory;
        _cashOutSumsCommandFactory = cashOutSumsCommandFactory;
        _cashInSumsCommandFactory = cashInSumsCommandFactory;
        _time = time;
    }

    /// <summary>
    /// Performs no setup and does not contact the device; readiness is always reported as true.
    /// </summary>
    public bool Initialize()
    {
        return true;
    }

    /// <summary>
    /// Nothing is released here. The injected communicator and factories are not disposed by this
    /// class.
    /// </summary>
    public void Dispose()
    {
    }

    /// <summary>
    /// Reports success without sending any command to the device.
    /// </summary>
    public bool OpenCashDrawer()
    {
        return true;
    }

    /// <summary>
    /// This is the shape shared by every report method: build one command, send it, record the
    /// serial, then map IsValid to success or failure. Here the command comes from the cash-in
    /// factory.
    /// </summary>
    public ReportResultDto PrintCashDeposit(ReportDto report)
    {
        try
        {
            Logger.Info("Start print cash deposit");
            var command = _cashInSumsCommandFactory.Create(report);
            var result = _fiscalWireCommunicator.SendCommand(command);
            // The serial is stored before IsValid is checked, so an invalid result still updates
            // the identity. Outcome and PrinterSerialNumber are dereferenced without a null check
            // here, so a missing one throws and ends in the general catch below.
            DeviceIdentity = result.Outcome.PrinterSerialNumber.Value;
            Logger.Info("End print cash deposit");

            if (result.IsValid)
            {
                // Rebuilding the DateTime from its parts drops sub-second precision. For example,
                // 12:30:45.678 becomes 12:30:45.
                var dt = _time.Now();

                return new ReportResultDto
                {
                    ErrorOccurred = false, PrintTime = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second),
                };
            }

            // On this path the result carries ErrorCode 1 and the result's text in PrinterStatus,
            // but no DeviceIdentity, unlike the two catch paths.
            Logger.Error("Error occurred {0}", result);

            return new ReportResultDto
            {
                ErrorOccurred = true,
                PrinterStatus = new PrinterStatusDto
                {
                    ErrorCode = 1, ErrorMessage = result.ToString()
                }
            };
        }
        catch (ContractValidationException cvex)
        {
            // The more specific validation exception must be caught before the general Exception
            // handler. Both handlers return a bare error result with the current identity and no
            // PrinterStatus.
            Logger.Error(cvex, "Contract validation error occurred");

            return new ReportResultDto
            {
                ErrorOccurred = true, DeviceIdentity = GetDeviceIdentity()
            };
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "An exception error occurred");

            return new ReportResultDto
            {
                ErrorOccurred = true, DeviceIdentity = GetDeviceIdentity()
            };
        }
    }

    /// <summary>
    /// Builds its command with the shift-report factory, the same one PrintShiftReport uses, so
    /// both send a command derived from the report in the same way.
    /// </summary>
    public ReportResultDto PrintCashState(ReportDto report)
    {
        try
        {
            Logger.Info("Start print cash state");
            var command = _printShiftReportCommandFactory.Create(report);
            var result = _fiscalWireCommunicator.SendCommand(command);
            DeviceIdentity = result.Outcome.PrinterSerialNumber.Value;
            Logger.Info("End print cash state");

            if (result.IsValid)
            {
                var dt = _time.Now();

                return new ReportResultDto
                {
                    ErrorOccurred = false, PrintTime = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second),
                };
            }

            Logger.Error("Error occurred {0}", result);

            return new ReportResultDto
            {
                ErrorOccurred = true,
                PrinterStatus = new PrinterStatusDto
                {
                    ErrorCode = 1, ErrorMessage = result.ToString()
                }
            };
        }
        catch (ContractValidationException cvex)
        {
            Logger.Error(cvex, "Contract validation error occurred");

            return new ReportResultDto
            {
                ErrorOccurred = true, DeviceIdentity = GetDeviceIdentity()
            };
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "An exception error occurred");

            return new ReportResultDto
            {
                ErrorOccurred = true, DeviceIdentity = GetDeviceIdentity()
            };
        }
    }

    /// <summary>
    /// Same flow as PrintCashDeposit, but the command comes from the cash-out factory.
    /// </summary>
    public ReportResultDto PrintCashWithdraw(ReportDto report)
    {
        try
        {
            Logger.Info("Start print cash withdraw");
            var command = _cashOutSumsCommandFactory.Create(report);
            var result = _fiscalWireCommunicator.SendCommand(command);
            DeviceIdentity = result.Outcome.PrinterSerialNumber.Value;
            Logger.Info("End print cash withdraw");

            if (result.IsValid)
            {
                var dt = _time.Now();

                return new ReportResultDto
                {
                    ErrorOccurred = false, PrintTime = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second),
                };
            }

            Logger.Error("Error occurred {0}", result);

            return new ReportResultDto
            {
                ErrorOccurred = true,
                PrinterStatus = new PrinterStatusDto
                {
                    ErrorCode = 1, ErrorMessage = result.ToString()
                }
            };
        }
        catch (ContractValidationException cvex)
        {
            Logger.Error(cvex, "Contract validation error occurred");

            return new ReportResultDto
            {
                ErrorOccurred = true, DeviceIdentity = GetDeviceIdentity()
            };
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "An exception error occurred");

            return new ReportResultDto
            {
                ErrorOccurred = true, DeviceIdentity = GetDeviceIdentity()
            };
        }
    }

    /// <summary>
    /// Same flow as PrintCashDeposit, but the command comes from the day-report factory.
    /// </summary>
    public ReportResultDto PrintDayReport(ReportDto report)
    {
        try
        {
            Logger.Info("Start print day report");
            var command = _printDayReportCommandFactory.Create(report);
            var result = _fiscalWireCommunicator.SendCommand(command);
            DeviceIdentity = result.Outcome.PrinterSerialNumber.Value;
            Logger.Info("End print day report");

            if (result.IsValid)
            {
                var dt = _time.Now();

                return new ReportResultDto
                {
                    ErrorOccurred = false, PrintTime = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second),
                };
            }

            Logger.Error("Error occurred: {0}", result);

            return new ReportResultDto
            {
                ErrorOccurred = true,
                PrinterStatus = new PrinterStatusDto
                {
                    ErrorCode = 1, ErrorMessage = result.ToString()
                }
            };
        }
        catch (ContractValidationException cvex)
        {
            Logger.Error(cvex, "Contract validation error occurred");

            return new ReportResultDto
            {
                ErrorOccurred = true, DeviceIdentity = GetDeviceIdentity()
            };
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "An exception error occurred");

            return new ReportResultDto
            {
                ErrorOccurred = true, DeviceIdentity = GetDeviceIdentity()
            };
        }
    }

    /// <summary>
    /// Unlike the report methods, this sends several commands as one batch and takes the receipt
    /// number and time from a parsed response file instead of the local clock.
    /// </summary>
    public ReceiptResultDto PrintReceipt(PrintReceiptDto printReceipt)
    {
        try
        {
            // Dump writes the whole request into the log before any command is built.
            Logger.Info("Start print receipt {0}", printReceipt.Dump());

            List<ICommand> commands = new List<ICommand>();

            // Sale commands are added first and payment commands after them, and the batch is sent
            // in that list order.
            commands.AddRange(_saleCommandFactory.Create(printReceipt));
            commands.AddRange(_paymentCommandFactory.Create(printReceipt));

            var result = _fiscalWireCommunicator.SendCommandsBatch(commands);
            
            Logger.Info($"result.Outcome != null : {result.Outcome != null}");
            // Here and in the two lines below, result.Outcome is dereferenced without a guard. A
            // null Outcome or FilePath throws at this point, before the check further down, and
            // the general catch then reports DriverError.
            Logger.Info($"result.Outcome.PrinterSerialNumber != null : {result.Outcome.PrinterSerialNumber != null}");
            Logger.Info($"result.Outcome.FilePath != null : {result.Outcome.FilePath != null}");
            Logger.Info("Result file path value " + result.Outcome.FilePath.Value);
            
            // When no serial number comes back, the identity from an earlier call is kept.
            if (result.Outcome != null && result.Outcome.PrinterSerialNumber != null)
            {
                DeviceIdentity = result.Outcome.PrinterSerialNumber.Value;
            }
                        
            Logger.Info("End print receipt");

            // Parsing needs both a valid result and a value; either one missing leads to the
            // NotProcessed failure below.
            if (result.IsValid && result.HasValue)
            {
                // The receipt number and PrintTime are taken straight from the parser's Outcome,
                // so they reflect the response file, not the local clock.
                var parserResult = _fiscalWireResponseNrbParser.Parse(result.Outcome.FilePath.Value);

                return new ReceiptResultDto
                {
                    IsSuccess = true,
                    DeviceIdentity = GetDeviceIdentity(),
                    ReceiptNumber = parserResult.Outcome.ReceiptNumber,
                    PrintTime = parserResult.Outcome.PrintTime,
                    TransactionId = printReceipt.TransactionId
                };
            }

            Logger.Error("Error occurred {0}", result);

            // A device-level failure gets the NotProcessed code plus a PrinterStatus holding the
            // result's text. CreateErrorCodeFromReceiptResult later prefers that text over the
            // code.
            return new ReceiptResultDto
            {
                TransactionId = printReceipt.TransactionId,
                IsSuccess = false,
                ErrorCode =
                    ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter, ThermalPrinterErrorCodeEnum.NotProcessed),
                DeviceIdentity = GetDeviceIdentity(),
                PrinterStatusDto = new PrinterStatusDto
                {
                    ErrorCode = 1, ErrorMessage = result.ToString()
                }
            };
        }
        catch (ContractValidationException cvex)
        {
            // Validation problems map to InternalValidationError, and these results carry no
            // PrinterStatus.
            Logger.Error(cvex, "Contract validation error occurred");

            return new ReceiptResultDto
            {
                IsSuccess = false,
                TransactionId = printReceipt.TransactionId,
                DeviceIdentity = GetDeviceIdentity(),
                ErrorCode =
                    ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter, ErrorCodeEnum.InternalValidationError)
            };
        }
        catch (Exception ex)
        {
            // Any other exception, including null dereferences in the logging above, maps to
            // DriverError with no PrinterStatus.
            Logger.Error(ex, "An exception error occurred");

            return new ReceiptResultDto
            {
                IsSuccess = false,
                TransactionId = printReceipt.TransactionId,
                DeviceIdentity = GetDeviceIdentity(),
                ErrorCode =
                    ErrorCodes.CreateErrorCode(ErrorPrefixEnum.ThermalPrinter,
                        ThermalPrinterErrorCodeEnum.DriverError)
            };
        }
    }

    /// <summary>
    /// Same flow and same factory as PrintCashState. Only the log messages differ.
    /// </summary>
    public ReportResultDto PrintShiftReport(ReportDto report)
    {
        try
        {
            Logger.Info("Start print shift report");
            var command = _printShiftReportCommandFactory.Create(report);
            var result = _fiscalWireCommunicator.SendCommand(command);
            DeviceIdentity = result.Outcome.PrinterSerialNumber.Value;
            Logger.Info("End print shift report");

            if (result.IsValid)
            {
                var dt = _time.Now();

                return new ReportResultDto
                {
                    ErrorOccurred = false, PrintTime = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second),
                };
            }

            Logger.Error("Error occurred {0}", result);

            return new ReportResultDto
            {
                ErrorOccurred = true,
                PrinterStatus = new PrinterStatusDto
                {
                    ErrorCode = 1, ErrorMessage = result.ToString()
                }
            };
        }
        catch (ContractValidationException cvex)
        {
            Logger.Error(cvex, "Contract validation error occurred");

            return new ReportResultDto
            {
                ErrorOccurred = true, DeviceIdentity = GetDeviceIdentity()
            };
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "An exception error occurred");

            return new ReportResultDto
            {
                ErrorOccurred = true, DeviceIdentity = GetDeviceIdentity()
            };
        }
    }

    /// <summary>
    /// Sends nothing to the device and always reports success.
    /// </summary>
    public ReportResultDto PrintUserConfirmation(ReportDto report)
    {
        return new ReportResultDto
        {
            ErrorOccurred = false
        };
    }

    /// <summary>
    /// Performs no repair. The response only echoes the TransactionId, and every other field keeps
    /// its default.
    /// </summary>
    public RepairReceiptResponseDto TryRepairReceipt(RepairReceiptRequestDto dto)
    {
        return new RepairReceiptResponseDto
        {
            TransactionId = dto.TransactionId
        };
    }

    /// <summary>
    /// Returns a fixed true without querying the device.
    /// </summary>
    public bool GetIsFiscalized()
    {
        return true;
    }

    /// <summary>
    /// Fixed at false, so callers are told copies are not supported.
    /// </summary>
    public bool CanPrintCopy
    {
        get { return false; }
    }

    /// <summary>
    /// Goes through the property, so the fallback applies while no serial has been stored.
    /// </summary>
    public string GetDeviceIdentity()
    {
        return DeviceIdentity;
    }

    /// <summary>
    /// Prefers the printer's message when a status is present. For example, the failure result
    /// built in PrintReceipt returns result.ToString() text, while both catch paths have no status
    /// and so return their ErrorCode.
    /// </summary>
    public string CreateErrorCodeFromReceiptResult(ReceiptResultDto result)
    {
        if (result.PrinterStatusDto == null)
        {
            return result.ErrorCode;
        }

        return result.PrinterStatusDto.ErrorMessage;
    }
}
