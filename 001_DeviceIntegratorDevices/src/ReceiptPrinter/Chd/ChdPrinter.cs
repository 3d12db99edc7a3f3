/*
 * Drives a receipt printer through files. Each operation turns a request into a text of commands
 * in one of two syntaxes, chosen by the configured protocol. It writes that text into the exec
 * directory under a per-second session name, then polls for the matching result file and parses it
 * into a SaleResult. WriteCommandsToFile and WaitForResult must run in that order with the session
 * name the first returns, because the result file name is derived from it. The constructor builds
 * the cleaner and runner only when this printer is the selected one, while the lock, cleanup flag
 * and last session name are static and shared by all instances in the process.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Quaratro.Common;
using Quaratro.Common.Devices;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.ReceiptPrinter.Chd3050;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Infrastructure.Wrappers;
using Newtonsoft.Json;
using NLog;

#endregion

namespace DeviceIntegrator.Devices.ReceiptPrinter.Chd
{
    /// <summary>
    /// The key "ChdPrinter" is the same text IsChdPrinterSelected compares with the selected
    /// printer setting, and the two settings interfaces listed are also the constructor's
    /// parameters.
    /// </summary>
    [Device(DeviceKind.ReceiptPrinter, "ChdPrinter", "Chd printer", typeof(IReceiptPrinterSettings), typeof(IChdPrinterSettings))]
    public class ChdPrinter : IChdPrinter
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static, so the cleanup tasks queued by CleanFiles from every instance wait on one lock.
        /// </summary>
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Set by the first cleanup task that takes the lock and never reset, so archiving and
        /// compression run at most once per process however often CleanFiles is called.
        /// </summary>
        private static bool _cleaned = false;
        /// <summary>
        /// Last session name handed out by WriteCommandsToFile across all instances; it is swapped
        /// with Interlocked.Exchange so that a name equal to the one just handed out is not used
        /// again.
        /// </summary>
        private static string _lastSessionName;
        /// <summary>
        /// Reports that this printer does not print receipt copies.
        /// </summary>
        public bool CanPrintCopy => false;

        /// <summary>
        /// A result file that exists but cannot be read yet is read again up to 4 times, 500 ms
        /// apart, before the error is allowed through.
        /// </summary>
        private const int ReadResponseTries = 4;
        private const int ReadResponseOnErrorIntervalMs = 500;

        private readonly IReceiptPrinterSettings _settings;
        private readonly IFileSystem _fileSystem;
        private readonly IChdPrinterSettings _chdPrinterSettings;
        /// <summary>
        /// Built from the configured exec path and file names. All paths and file names below are
        /// read from this object, while Protocol and CardMapping are read from _chdPrinterSettings.
        /// </summary>
        private readonly ChdPrinterSettings chdPrinterSettings;
        /// <summary>
        /// Stays null when this printer is not selected or when initialisation throws in the
        /// constructor. Otherwise it is used by CleanFiles to archive old files.
        /// </summary>
        private readonly ChdPrinterCleaner chdPrinterCleaner;
        /// <summary>
        /// Stays null under the same conditions as the cleaner. Otherwise WaitForResult uses it to
        /// restart the printer's software once while polling.
        /// </summary>
        private readonly ChdPrinterRunner chdPrinterRunner;
        private readonly ITime _time;
        private readonly bool _isActivated;


        /// <summary>
        /// The settings object is created even when the printer is not selected, so that path
        /// lookups have an object to read. Initialisation and the cleaner and runner follow only
        /// when the selected printer name matches.
        /// </summary>
        public ChdPrinter(IReceiptPrinterSettings settings, IFileSystem fileSystem, IChdPrinterSettings ichdPrinterSettings, ITime time)
        {
            _settings = settings;
            _fileSystem = fileSystem;
            _chdPrinterSettings = ichdPrinterSettings;
            _time = time;

            chdPrinterSettings = new ChdPrinterSettings(_chdPrinterSettings.ExecPath, _chdPrinterSettings.IniFileName, _chdPrinterSettings.CommandFileName, _fileSystem);
            if (!IsChdPrinterSelected())
            {
                Logger.Debug("CHD printer is not selected");
            }
            else
            {
                try
                {
                    // Initialize can throw on a wrong exec path. The catch below then leaves the
                    // cleaner and runner null and _isActivated false, and construction still
                    // succeeds.
                    chdPrinterSettings.Initialize();
                    chdPrinterCleaner = new ChdPrinterCleaner(chdPrinterSettings, _fileSystem);
                    chdPrinterRunner = new ChdPrinterRunner(chdPrinterSettings, _fileSystem);
                    _isActivated = true;
                }
                catch (Exception e)
                {
                    Logger.Error(e, "ChdPrinter initializer error, probably wrong  value for 'CHDPRINTER Exec path' settings.");
                    _isActivated = false;
                }
            }
        }

        /// <summary>
        /// Reports the device as fiscalised in every case, without asking the printer.
        /// </summary>
        public bool GetIsFiscalized()
        {
            return true;
        }

        /// <summary>
        /// No identity is read from the device, so every result built in this class carries an
        /// empty DeviceIdentity.
        /// </summary>
        public string GetDeviceIdentity()
        {
            return string.Empty;
        }

        /// <summary>
        /// Runs the settings initialisation again and starts the one-time cleanup in the
        /// background. It then checks the directory and result name, and any exception is logged
        /// and returned as false.
        /// </summary>
        public bool Initialize()
        {
            try
            {
                Logger.Info("Initilizing CHD printer");
                chdPrinterSettings.Initialize();
                // CleanFiles returns before the cleanup finishes, and under FPrintBulgaria it
                // returns at once without cleaning.
                CleanFiles();
                // Initialize succeeds only when ExecPath names an existing directory and a result file
                // name is configured.
                return _fileSystem.Directory.Exists(chdPrinterSettings.ExecPath) && !string.IsNullOrWhiteSpace(chdPrinterSettings.ResultFileName);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "An exception occurred during initialization.");
                return false;
            }
        }

        /// <summary>
        /// Prefers the printer status message whenever a status object is present, even if that
        /// message is null. Only without a status does the plain ErrorCode come back.
        /// </summary>
        public string CreateErrorCodeFromReceiptResult(ReceiptResultDto result)
        {
            if (result.PrinterStatusDto == null)
            {
                return result.ErrorCode;
            }

            return result.PrinterStatusDto.ErrorMessage;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Under FPrintBulgaria no file is written and the request is reported as a success.
        /// </summary>
        public bool OpenCashDrawer()
        {
            if (_chdPrinterSettings.Protocol == CHDProtocol.FPrintBulgaria)
            {
                Logger.Debug("Opening cash drawer not supported for FPrintBulgaria protocol");
                return true;
            }

            Logger.Info("Opening the cash drawer");
            // The keyword alone forms the whole command file. WaitForResult can throw
            // TimeoutException after about 45 s, so this method may throw rather than return
            // false.
            var sessionName = WriteCommandsToFile("OPEN_DRAWER");
            var saleResult = WaitForResult(sessionName);
            Logger.Info("Open cash drawer comand executed");

            return saleResult.ResultCode == 0;
        }

        /// <summary>
        /// Only the FPrintBulgaria protocol is handled here, and any other protocol throws
        /// NotImplementedException before anything is written.
        /// </summary>
        public ReportResultDto PrintCashDeposit(ReportDto report)
        {
            if (_chdPrinterSettings.Protocol != CHDProtocol.FPrintBulgaria)
            {
                Logger.Debug("Start opening not supported for FPrintBulgaria protocol");
                throw new NotImplementedException();
            }

            Logger.Info("Print cash deposit being");
            var chdStrBuilder = string.Empty;
            // The amount is rounded to two places, halves away from zero, and printed with a dot
            // separator, e.g. 12.345 becomes 12.35. The command differs from PrintCashWithdraw's
            // only in the 0 after the first semicolon.
            chdStrBuilder += $"I,1,______,_,__;0;{decimal.Round(report.Amount, 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture)};;;;";
            Logger.Info("Command => {0}", chdStrBuilder);
            var sessionName = WriteCommandsToFile(chdStrBuilder);
            var saleResult = WaitForResult(sessionName);
            Logger.Info("Print cash deposit end");

            if (saleResult.ResultCode == 0)
            {
                return new ReportResultDto {PrintTime = GetPrintTime(), DeviceIdentity = GetDeviceIdentity()};
            }
            else
            {
                Logger.Error($"Failed to print cash deposit => {saleResult.ErrorCode} | {saleResult.ErrorMessage}");
                return new ReportResultDto {DeviceIdentity = GetDeviceIdentity(), ErrorOccurred = true, PrinterStatus = new PrinterStatusDto {ErrorCode = saleResult.ErrorCode, ErrorMessage = saleResult.ErrorMessage}};
            }
        }
        /// <summary>
        /// Same write, wait and map flow as the cash deposit, but with a fixed command built from
        /// no report values. Other protocols throw NotImplementedException.
        /// </summary>
        public ReportResultDto PrintCashState(ReportDto report)
        {
            if (_chdPrinterSettings.Protocol != CHDProtocol.FPrintBulgaria)
            {
                Logger.Error("Protocol '{0}' is not supported", _chdPrinterSettings.Protocol);
                throw new NotImplementedException();
            }

            Logger.Info("Started printing cash state");
            // Differs from the FPrintBulgaria day report command only in the 0 in the field after
            // the first semicolon.
            const string commandStr = "Z,1,______,_,__;0;;;";
            Logger.Info("Command => {0}", commandStr);
            var sessionName = WriteCommandsToFile(commandStr);
            var saleResult = WaitForResult(sessionName);
            Logger.Info("Cash state start end");

            if (saleResult.ResultCode == 0)
            {
                return new ReportResultDto {PrintTime = GetPrintTime(), DeviceIdentity = GetDeviceIdentity()};
            }
            Logger.Error("Failed to print cash state => {0} | {1}", saleResult.ErrorCode, saleResult.ErrorMessage);
            return new ReportResultDto {DeviceIdentity = GetDeviceIdentity(), ErrorOccurred = true, PrinterStatus = new PrinterStatusDto {ErrorCode = saleResult.ErrorCode, ErrorMessage = saleResult.ErrorMessage}};
        }
        /// <summary>
        /// Mirrors PrintCashDeposit with 1 in place of 0 after the first semicolon, e.g. an amount
        /// of 7.005 is written as 7.01. Other protocols throw NotImplementedException.
        /// </summary>
        public ReportResultDto PrintCashWithdraw(ReportDto report)
        {
            if (_chdPrinterSettings.Protocol != CHDProtocol.FPrintBulgaria)
            {
                throw new NotImplementedException();
            }

            Logger.Info("CashWithdraw begin");
            var chdStrBuilder = string.Empty;
            chdStrBuilder += $"I,1,______,_,__;1;{decimal.Round(report.Amount, 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture)};;;;";
            Logger.Info("Command => " + chdStrBuilder);
            var sessionName = WriteCommandsToFile(chdStrBuilder);
            var saleResult = WaitForResult(sessionName);
            Logger.Info("CashWithdraw end");

            if (saleResult.ResultCode == 0)
            {
                return new ReportResultDto {PrintTime = GetPrintTime(), DeviceIdentity = GetDeviceIdentity()};
            }
            else
            {
                Logger.Error($"Failed to print cash withdraw => {saleResult.ErrorCode} | {saleResult.ErrorMessage}");
                return new ReportResultDto { DeviceIdentity = GetDeviceIdentity(), ErrorOccurred = true, PrinterStatus = new PrinterStatusDto { ErrorCode = saleResult.ErrorCode, ErrorMessage = saleResult.ErrorMessage } };
            }
        }

        /// <summary>
        /// For any protocol other than FPrintBulgaria nothing is printed, and a success with the
        /// current time is returned.
        /// </summary>
        public ReportResultDto PrintUserConfirmation(ReportDto report)
        {
            if (_chdPrinterSettings.Protocol != CHDProtocol.FPrintBulgaria)
            {
                return new ReportResultDto {PrintTime = GetPrintTime(), DeviceIdentity = GetDeviceIdentity()};
            }

            Logger.Info("Non fiscal confirmation begin");
            var chdStr = new StringBuilder();
            // Each AppendLine adds one command line ending in Environment.NewLine, giving seven
            // lines in all. The amount is formatted with decimal.ToString and no culture, so its
            // separator follows the current culture, unlike the invariant formatting used
            // elsewhere in this class.
            chdStr.AppendLine($"P,1,______,_,__;{"USER:" + report.UserNumber};;;;;");
            chdStr.AppendLine($"P,1,______,_,__;{"SHIFT:" + report.ShiftName};;;;;");
            chdStr.AppendLine($"P,1,______,_,__;{"TILL:" + report.TillName};;;;;");
            chdStr.AppendLine($"P,1,______,_,__;;;;;;");
            chdStr.AppendLine($"P,1,______,_,__;{"PREPAID:" + report.Amount.ToString()};;;;;");
            chdStr.AppendLine($"P,1,______,_,__;;;;;;");
            chdStr.AppendLine($"P,1,______,_,__;;;;;;");
            Logger.Info($"Command => {chdStr}");
            var sessionName = WriteCommandsToFile(chdStr.ToString());
            var saleResult = WaitForResult(sessionName);
            Logger.Info("Non fiscal confirmation end");
            if (saleResult.ResultCode == 0)
            {
                return new ReportResultDto {PrintTime = GetPrintTime(), DeviceIdentity = GetDeviceIdentity()};
            }
            else
            {
                Logger.Error($"Failed to print non fiscal confirmation => {saleResult.ErrorCode} | {saleResult.ErrorMessage}");
                return new ReportResultDto { DeviceIdentity = GetDeviceIdentity(), ErrorOccurred = true, PrinterStatus = new PrinterStatusDto { ErrorCode = saleResult.ErrorCode, ErrorMessage = saleResult.ErrorMessage } };
            }
        }

        /// <summary>
        /// Both protocols write a single fixed command and map the result the same way. The
        /// FPrintBulgaria branch returns from inside itself, so the command after it is reached
        /// only for the other protocol.
        /// </summary>
        public ReportResultDto PrintDayReport(ReportDto report)
        {
            Logger.Info("ZReport (end day) begin");
            if (_chdPrinterSettings.Protocol == CHDProtocol.FPrintBulgaria)
            {
                var sessionName = WriteCommandsToFile("Z,1,______,_,__;1;;;");
                var saleResult = WaitForResult(sessionName);
                Logger.Info("ZReport end");

                if (saleResult.ResultCode == 0)
                {
                    return new ReportResultDto {PrintTime = GetPrintTime(), DeviceIdentity = GetDeviceIdentity()};
                }
                else
                {
                    Logger.Error($"Failed to print ZReport => {saleResult.ErrorCode} | {saleResult.ErrorMessage}");
                    return new ReportResultDto { DeviceIdentity = GetDeviceIdentity(), ErrorOccurred = true, PrinterStatus = new PrinterStatusDto { ErrorCode = saleResult.ErrorCode, ErrorMessage = saleResult.ErrorMessage } };
                }
            }

            const string chdStr = "REPORT : TYPE = Z";
            var chdSessionName = WriteCommandsToFile(chdStr);
            var chdSaleResult = WaitForResult(chdSessionName);
            Logger.Info("ZReport end");

            if (chdSaleResult.ResultCode == 0)
            {
                return new ReportResultDto {PrintTime = GetPrintTime(), DeviceIdentity = GetDeviceIdentity()};
            }
            else
            {
                Logger.Error($"Failed to print ZReport => {chdSaleResult.ErrorCode} | {chdSaleResult.ErrorMessage}");
                return new ReportResultDto { DeviceIdentity = GetDeviceIdentity(), ErrorOccurred = true, PrinterStatus = new PrinterStatusDto { ErrorCode = chdSaleResult.ErrorCode, ErrorMessage = chdSaleResult.ErrorMessage } };
            }
        }

        /// <summary>
        /// Nothing is checked or sent to the printer here. The response only echoes the transaction
        /// id, and its other fields keep their defaults.
        /// </summary>
        public RepairReceiptResponseDto TryRepairReceipt(RepairReceiptRequestDto dto)
        {
            var response = new RepairReceiptResponseDto();
            response.TransactionId = dto.TransactionId;

            return response;
        }


        /// <summary>
        /// Both protocol branches take the same path. They validate, which also shortens item
        /// names, return early on custom payment methods, and build one command line per item. They
        /// then add tender lines, write, wait, start cleanup and map the result. They differ in
        /// command syntax, maximum name length, and the order and content of the tender lines.
        /// </summary>
        public ReceiptResultDto PrintReceipt(PrintReceiptDto printReceipt)
        {
            if (_chdPrinterSettings.Protocol == CHDProtocol.FPrintBulgaria)
            {
                // ValidateReceiptData shortens item names in place on the caller's line objects,
                // so the names used below are already at most 24 characters long.
                var validation = ValidateReceiptData(printReceipt.Lines);
                if (!validation.IsValid)
                {
                    // An invalid receipt returns a result carrying only the validation. IsSuccess
                    // keeps its default and nothing is written.
                    return new ReceiptResultDto { ValidationResult = validation };
                }

                // If any payment uses a custom method, the whole receipt is reported as printed
                // without contacting the printer.
                if (printReceipt.PaymentMethods.Any(x => x.IsCustomPaymentMetod))
                {
                    return new ReceiptResultDto
                    {
                        PrintTime = GetPrintTime(),
                        DeviceIdentity = GetDeviceIdentity(),
                        IsSuccess = true,
                        TransactionId = printReceipt.TransactionId
                    };
                }
                Logger.Info("Begin of a process...");
                var chdStr = new StringBuilder();
                foreach (var item in printReceipt.Lines)
                {
                    // Maps the first letter of the VAT rate to a tax group, e.g. "B" gives "2" and
                    // "G" gives "5", and any other letter falls back to "1". An empty VatRate
                    // throws IndexOutOfRangeException.
                    var taxGroup = item.VatRate[0] switch
                    {
                        'A' => "1",
                        'B' => "2",
                        'C' => "3",
                        'D' => "4",
                        'G' => "5",
                        _ => "1",
                    };

                    var value = item.Name.Length > 32 ? item.Name.Substring(0, 32).Latinize() : item.Name.Latinize();
                    // The placeholder indexes do not follow argument order. For example, name Tea,
                    // price 2.499, quantity 1 and group "2" give
                    // S,1,______,_,__;Tea;2.50;1;1;1;2;0;0; with the name first and the group
                    // sixth.
                    var receiptLine = string.Format("S,1,______,_,__;{3};{1};{2};1;1;{0};0;0;",
                        taxGroup,
                        decimal.Round(item.Price, 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture),
                        decimal.Round(item.Quantity, 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture),
                        value);

                    Logger.Info("line: " + receiptLine);
                    chdStr.AppendLine(receiptLine);
                }

                // isCashToPay requires a cash entry with a positive value. cashToPay falls back to
                // an empty cash entry so that its Value can still be read when no cash entry
                // exists.
                var isCashToPay = printReceipt.PaymentMethods.Any(x => x.PaymentMethod == ThermalPaymentMethod.Cash && x.Value > 0);
                var cashToPay = printReceipt.PaymentMethods.FirstOrDefault(x => x.PaymentMethod == ThermalPaymentMethod.Cash) ?? new ThermalPaymentMethodInfo { PaymentMethod = ThermalPaymentMethod.Cash };

                // Every non-cash payment, whatever its type, is summed into a single tender line,
                // e.g. payments of 30 and 20 become one line with 50.
                var paymentMethodsWithOutCash = printReceipt.PaymentMethods.Where(x => x.PaymentMethod != ThermalPaymentMethod.Cash).ToList();
                var mapping = _chdPrinterSettings.CardMapping;
                if (paymentMethodsWithOutCash.Count > 0)
                {
                    foreach (var payment in paymentMethodsWithOutCash)
                    {
                        Logger.Info($"Amount to pay {payment.AdditionalText} {payment.Value}.");
                    }
                    Logger.Info("Merge all payment into one card payemnt (mapping to other methods is not supported).");
                    // The configured mapping goes into AdditionalText only for logging, and the
                    // command line below carries just the amount.
                    var cardPayment = new ThermalPaymentMethodInfo
                    {
                        AdditionalText = mapping,
                        Value = paymentMethodsWithOutCash.Sum(x => x.Value)
                    };
                    Logger.Info($"Amount to pay {cardPayment.AdditionalText} {cardPayment.Value}.");
                    var cardPaymentStr = "T,1,______,_,__;1;" + decimal.Round(cardPayment.Value, 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture) + ";;;;";
                    Logger.Info("Other payments summary: {0}", cardPaymentStr);
                    chdStr.AppendLine(cardPaymentStr);
                }

                // In this protocol the cash tender line comes after the card line and carries no
                // amount.
                if (isCashToPay)
                {
                    Logger.Info("Amount to pay by cash " + cashToPay.Value);
                    Logger.Info("Cash payment summary: T,1,______,_,__;0;;;;;");
                    chdStr.AppendLine("T,1,______,_,__;0;;;;;");
                }

                var sessionName = WriteCommandsToFile(chdStr.ToString());
                var saleResult = WaitForResult(sessionName);

                // Under FPrintBulgaria CleanFiles returns at once, so this call has no effect on
                // files or on the result.
                CleanFiles();

                // The receipt number is the current one when the result has one, otherwise the
                // last. Under FPrintBulgaria both are read from the same field.
                if (saleResult.ResultCode == 0)
                {
                    return new ReceiptResultDto
                    {
                        IsSuccess = true,
                        PrintTime = GetPrintTime(),
                        DeviceIdentity = GetDeviceIdentity(),
                        ReceiptNumber = saleResult.CurrentReceiptNumber ?? saleResult.LastReceiptNumber,
                        TransactionId = printReceipt.TransactionId
                    };
                }

                // A failure leaves TransactionId and PrintTime unset. The printer's codes go into
                // PrinterStatusDto, which is what CreateErrorCodeFromReceiptResult reads.
                return new ReceiptResultDto
                {
                    IsSuccess = false,
                    DeviceIdentity = GetDeviceIdentity(),
                    PrinterStatusDto = new PrinterStatusDto
                    {
                        ErrorCode = saleResult.ErrorCode,
                        ErrorMessage = saleResult.ErrorMessage
                    }
                };
            }
            else
            {
                // In this branch the validation cuts item names to 18 characters.
                var validation = ValidateReceiptData(printReceipt.Lines);
                if (!validation.IsValid)
                {
                    return new ReceiptResultDto { ValidationResult = validation };
                }

                if (printReceipt.PaymentMethods.Any(x => x.IsCustomPaymentMetod))
                {
                    return new ReceiptResultDto
                    {
                        PrintTime = GetPrintTime(),
                        DeviceIdentity = GetDeviceIdentity(),
                        IsSuccess = true,
                        TransactionId = printReceipt.TransactionId
                    };
                }

                Logger.Info("Begin of a process...");
                var chdStr = new StringBuilder();
                foreach (var item in printReceipt.Lines)
                {
                    // Same letter-to-group mapping as the FPrintBulgaria branch, with the same
                    // exception on an empty VatRate.
                    var taxGroup = item.VatRate[0] switch
                    {
                        'A' => "1",
                        'B' => "2",
                        'C' => "3",
                        'D' => "4",
                        'G' => "5",
                        _ => "1"
                    };

                    // Price and quantity use invariant formatting after rounding, e.g. group "1",
                    // price 3 and quantity 0.5 give SALE: DEPTNR = 1; PRICE = 3; QNTY = 0.5;
                    // followed by the name in double quotes.
                    var receiptLine = $"SALE: DEPTNR = {taxGroup}; PRICE = {decimal.Round(item.Price, 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture)}; QNTY = {decimal.Round(item.Quantity, 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture)}; NAME = \"{item.Name.Latinize()}\"";


                    Logger.Info("linia: " + receiptLine);
                    chdStr.AppendLine(receiptLine);
                }

                var isCashToPay = printReceipt.PaymentMethods.Any(x => x.PaymentMethod == ThermalPaymentMethod.Cash && x.Value > 0);
                var cashToPay = printReceipt.PaymentMethods.FirstOrDefault(x => x.PaymentMethod == ThermalPaymentMethod.Cash) ?? new ThermalPaymentMethodInfo { PaymentMethod = ThermalPaymentMethod.Cash };

                var paymentMethodsWithOutCash = printReceipt.PaymentMethods.Where(x => x.PaymentMethod != ThermalPaymentMethod.Cash).ToList();
                var mapping = _chdPrinterSettings.CardMapping;
                // Here cash is written before the card tender and, unlike the FPrintBulgaria
                // branch, it carries an amount.
                if (isCashToPay)
                {
                    // Pay with cash
                    Logger.Info($"Amount of cash payment {cashToPay.Value}.");
                    // When TotalCashPaid is set and differs from the sum of line amounts, it
                    // replaces the cash entry's value. For example, lines totalling 40 with
                    // TotalCashPaid 50 tender 50. If TotalCashPaid is null or equals 40, the cash
                    // entry's own value is used.
                    var receiptTotal = printReceipt.Lines.Sum(x => x.Amount);
                    var amountPaidWithCash = cashToPay.Value;
                    if (printReceipt.TotalCashPaid is not null && printReceipt.TotalCashPaid.Value != receiptTotal)
                    {
                        amountPaidWithCash = printReceipt.TotalCashPaid.Value;
                    }
                    // The tender name is always the literal CASH, whatever the payment entry says.
                    var cashStr = $"TENDER: NAME = {"CASH"}; AMOUNT = {decimal.Round(amountPaidWithCash, 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture)}";

                    Logger.Info("Cash payment summary: " + cashStr);
                    chdStr.AppendLine(cashStr);
                }

                if (paymentMethodsWithOutCash.Count > 0)
                {
                    foreach (var payment in paymentMethodsWithOutCash)
                    {
                        Logger.Info($"Amount to pay by {payment.AdditionalText} {payment.Value}");
                    }
                    Logger.Info("Merge all payment into one card payemnt (mapping to other methods is not supported).");
                    var cardPayment = new ThermalPaymentMethodInfo
                    {
                        AdditionalText = mapping,
                        Value = paymentMethodsWithOutCash.Sum(x => x.Value)
                    };
                    Logger.Info($"Amount to pay: {cardPayment.AdditionalText} {cardPayment.Value}");
                    // Unlike the FPrintBulgaria branch, the configured card mapping becomes the
                    // tender name, e.g. mapping CARD with payments of 10 and 5 gives TENDER: NAME
                    // = CARD; AMOUNT = 15.
                    var cardPaymentStr = $"TENDER: NAME = {mapping}; AMOUNT = {decimal.Round(cardPayment.Value, 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture)}";
                    Logger.Info("Other payments summary: " + cardPaymentStr);
                    chdStr.AppendLine(cardPaymentStr);
                }

                var sessionName = WriteCommandsToFile(chdStr.ToString());
                var saleResult = WaitForResult(sessionName);

                // Cleanup runs on a background task, and because of the static flag only the first
                // call in the process does any work.
                CleanFiles();

                if (saleResult.ResultCode == 0)
                {
                    return new ReceiptResultDto
                    {
                        IsSuccess = true,
                        PrintTime = GetPrintTime(),
                        DeviceIdentity = GetDeviceIdentity(),
                        ReceiptNumber = saleResult.CurrentReceiptNumber ?? saleResult.LastReceiptNumber,
                        TransactionId = printReceipt.TransactionId
                    };
                }

                return new ReceiptResultDto
                {
                    IsSuccess = false,
                    DeviceIdentity = GetDeviceIdentity(),
                    PrinterStatusDto = new PrinterStatusDto
                    {
                        ErrorCode = saleResult.ErrorCode,
                        ErrorMessage = saleResult.ErrorMessage
                    }
                };
            }
        }

        /// <summary>
        /// Marks the system number, employee and till as valid in every case and checks only item
        /// names. A null or empty name is added to InvalidPositions. Long names are cut in place on
        /// the caller's objects, to 24 characters under FPrintBulgaria and 18 otherwise, so the
        /// caller sees the shortened names afterwards.
        /// </summary>
        private ReceiptValidationDto ValidateReceiptData(IList<ThermalReceiptLine> lines)
        {
            var result = new ReceiptValidationDto();
            result.IsSystemNumberValid = true;
            result.IsEmployeeNameValid = true;
            result.IsTillNameValid = true;
            foreach (var item in lines)
            {
                if (string.IsNullOrEmpty(item.Name))
                {
                    // The value added is the null or empty name itself.
                    result.InvalidPositions.Add(item.Name);
                }
                else if (_chdPrinterSettings.Protocol == CHDProtocol.FPrintBulgaria)
                {
                    if (item.Name.Length > 24)
                    {
                        item.Name = item.Name.Substring(0, 24);
                    }
                }
                else
                {
                    if (item.Name.Length > 18)
                    {
                        item.Name = item.Name.Substring(0, 18);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only the non-FPrintBulgaria protocol has an X report here, and FPrintBulgaria throws
        /// NotImplementedException before anything is written.
        /// </summary>
        public ReportResultDto PrintShiftReport(ReportDto report)
        {
            if (_chdPrinterSettings.Protocol == CHDProtocol.FPrintBulgaria)
            {
                throw new NotImplementedException();
            }

            Logger.Info("XReport (shift report) start");
            const string chdStr = "REPORT: TYPE = X";
            var sessionName = WriteCommandsToFile(chdStr);
            var saleResult = WaitForResult(sessionName);
            Logger.Info("XReport (shift report) end");
            if (saleResult.ResultCode == 0)
            {
                return new ReportResultDto {PrintTime = GetPrintTime(), DeviceIdentity = GetDeviceIdentity()};
            }
            else
            {
                Logger.Error($"Failed to print XReport (shift report) => {saleResult.ErrorCode} | {saleResult.ErrorMessage}");
                return new ReportResultDto { DeviceIdentity = GetDeviceIdentity(), ErrorOccurred = true, PrinterStatus = new PrinterStatusDto { ErrorCode = saleResult.ErrorCode, ErrorMessage = saleResult.ErrorMessage } };
            }
        }

        /// <summary>
        /// Splits the configured command file name at its dot into a stem and an extension. It then
        /// builds a session name from the stem and the local time to the second and writes the
        /// command to that file. For example, cmd.inp gives cmd_ plus a 14-digit timestamp with
        /// .inp, while a name with no dot or with more than one dot keeps its whole text as the
        /// stem and uses .txt.
        /// </summary>
        private string WriteCommandsToFile(string command)
        {
            var dir = chdPrinterSettings.ExecPath;
            var fileName = chdPrinterSettings.CommandFileName;
            var fileExtension = ".txt";
            var fileNameParts = fileName.Split('.');
            if (fileNameParts.Length == 2)
            {
                fileName = fileNameParts[0];
                fileExtension = "." + fileNameParts[1];
            }
            //Tryining to resolve issue when printer tries to read commands file while new session is being written.
            var sessionName = fileName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            // A command written in the same second as the one before waits for the next second, so
            // that it gets its own command and result files.
            while (Interlocked.Exchange(ref _lastSessionName, sessionName) == sessionName)
            {
                // The exchange stores the new name before comparing, so _lastSessionName always
                // holds the most recent name, and each retry after 100 ms tries a fresh timestamp.
                Thread.Sleep(100);
                sessionName = fileName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            }
            Logger.Info("Save command into file: {0}", sessionName);
            // An existing file with the same name is overwritten. For the other protocol the
            // writer encodes the text as UTF-8. Under FPrintBulgaria the text is encoded as
            // windows-1251 and written straight to the base stream, bypassing the writer's
            // encoder.
            using (var streamWriter = new StreamWriter(_fileSystem.Path.Combine(dir, sessionName + fileExtension)))
            {
                if (_chdPrinterSettings.Protocol == CHDProtocol.FPrintBulgaria)
                {
                    var textBytes = Encoding.GetEncoding("windows-1251").GetBytes(command);
                    streamWriter.BaseStream.Write(textBytes, 0, textBytes.Length);
                }
                else
                {
                    streamWriter.Write(command);
                }

                streamWriter.Flush();
            }

            Logger.Info("Save command to file succeded.");
            return sessionName;
        }

        /// <summary>
        /// Derives the result file from the session name, then checks for it once per second for up
        /// to 45 passes. When the command name has exactly one dot, blank result stem or extension
        /// settings fall back to the command file's. For example, command cmd.inp, result pattern
        /// res, extension out and session cmd_X give res_X.out, placed in an out subfolder under
        /// FPrintBulgaria.
        /// </summary>
        private SaleResult WaitForResult(string fileName)
        {
            var resultFileExtension = chdPrinterSettings.ResultFileExtension;
            var resultFileName = chdPrinterSettings.ResultFilePattern;
            var commandFileName = chdPrinterSettings.CommandFileName;
            var commandFileNameParts = commandFileName.Split('.');
            var commandFileExtension = ".txt";

            if (commandFileNameParts.Length == 2)
            {
                commandFileName = commandFileNameParts[0];
                commandFileExtension = "." + commandFileNameParts[1];
                if (string.IsNullOrWhiteSpace(resultFileExtension))
                {
                    resultFileExtension = commandFileNameParts[1];
                }

                if (string.IsNullOrWhiteSpace(resultFileName))
                {
                    resultFileName = commandFileNameParts[0];
                }
            }

            // Replace swaps every occurrence of the command stem in the session name, not only the
            // leading one.
            var resultSessionName = fileName.Replace(commandFileName, resultFileName);
            Logger.Info("Wait for a file with a print's result: " + resultSessionName);
            var resultFile = _chdPrinterSettings.Protocol == CHDProtocol.FPrintBulgaria 
                ? _fileSystem.Path.Combine(chdPrinterSettings.ExecPath, "out", $"{resultSessionName}.{resultFileExtension}") 
                : _fileSystem.Path.Combine(chdPrinterSettings.ExecPath, $"{resultSessionName}.{resultFileExtension}");

            //The communication with printer should not take more that 45s.
            for (int i = 0; i < 45; i++)
            {
                if (_fileSystem.File.Exists(resultFile))
                {
                    Logger.Info("Print's result file found.");
                    var result = new SaleResult();
                    //In case it's a timing issue - when the printer hasn't finished writing the previous result to a file while the new one is already created.
                    string resultFileContent = Quaratro.Common.ActionRepeater.RepeatOnError(() =>
                    {
                        Logger.Info("Trying to read a result file's content...");
                        using var streamReader = new StreamReader(resultFile);
                        return streamReader.ReadToEnd();
                    }, ReadResponseTries, ReadResponseOnErrorIntervalMs);
                    Logger.Info("Result file content => {0}", resultFileContent);

                    // Strips the [CHD_FDRV] marker and splits the text into non-blank lines,
                    // whether they are separated by CR, LF or both.
                    var lines = resultFileContent.Replace("[CHD_FDRV]", string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    // Both codes start at -1, so a file with no recognised lines counts as failed
                    // (ResultCode != 0). SetErrorMessage then skips it because ErrorCode is
                    // negative.
                    result.ResultCode = -1;
                    result.ErrorCode = -1;

                    if (_chdPrinterSettings.Protocol == CHDProtocol.FPrintBulgaria)
                    {
                        // Each line's part before the first semicolon must have a fifth
                        // comma-separated field equal to Ok. For example, a,b,123,c,Ok;... sets
                        // both receipt numbers to 123 and ResultCode to 0. The first line that
                        // fails sets ErrorCode 1, keeps the line as the message and stops reading.
                        // A later good line cannot undo an earlier failure.
                        foreach (var line in lines)
                        {
                            var splittedLine = line.Split(';');
                            if (splittedLine.Length == 0)
                            {
                                Logger.Error("Result file has an invalid content. Please ask printer's provider for help.\r\n" + resultFileContent);
                                result.ErrorCode = 1;
                                result.ErrorMessage = line;
                                result.ResultCode = -1;
                                break;
                            }
                            var splittedErrorCodeLine = splittedLine[0].Split(',');
                            if (splittedErrorCodeLine.Length > 4 && splittedErrorCodeLine[4] == "Ok")
                            {
                                result.LastReceiptNumber = splittedErrorCodeLine[2];
                                result.CurrentReceiptNumber = splittedErrorCodeLine[2];
                                result.ResultCode = 0;
                            }
                            else
                            {
                                Logger.Error("Result file has an invalid content. Please ask printer's provider for help.\r\n {0}", resultFileContent);
                                result.ErrorCode = 1;
                                result.ErrorMessage = line;
                                result.ResultCode = -1;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Each line is read as key = value, and unknown keys are ignored, e.g.
                        // ResultCode = 0 sets ResultCode to 0. A line with no = throws
                        // IndexOutOfRangeException, a non-numeric code makes int.Parse throw
                        // FormatException, and only the text between the first and second =
                        // becomes the value.
                        foreach (var line in lines)
                        {
                            var resultLine = line.Split('=');
                            var resultKey = resultLine[0].TrimStart().TrimEnd();
                            var resultValue = resultLine[1].TrimStart().TrimEnd();
                            switch (resultKey)
                            {
                                case "ResultCode":
                                    result.ResultCode = int.Parse(resultValue);
                                    break;
                                case "Message":
                                    result.Message = resultValue;
                                    break;
                                case "LastReceiptNo":
                                    result.LastReceiptNumber = resultValue;
                                    break;
                                case "CurrentReceiptNo":
                                    result.CurrentReceiptNumber = resultValue;
                                    break;
                                case "Subtotal":
                                    result.Subtotal = decimal.Parse(resultValue, CultureInfo.InvariantCulture);
                                    break;
                                case "ErrorCode":
                                    result.ErrorCode = int.Parse(resultValue);
                                    break;
                            }
                        }
                    }
                    
                    SetResultMessage(result);
                    if (!string.IsNullOrWhiteSpace(result.ResultMessage))
                    {
                        Logger.Info(result.ResultMessage ?? "");
                    }

                    // In the FPrintBulgaria failure path ErrorCode is 1, so this replaces the raw
                    // line stored earlier with the text for code 1.
                    SetErrorMessage(result);
                    if (!string.IsNullOrWhiteSpace(result.ErrorMessage))
                    {
                        Logger.Info(result.ErrorMessage ?? "");
                    }

                    // Only the other protocol archives here. The command file is rebuilt with the
                    // same extension that WriteCommandsToFile used. File.Copy throws if a file with the
                    // same name is already in "Archive".
                    if (_chdPrinterSettings.Protocol != CHDProtocol.FPrintBulgaria)
                    {
                        Logger.Info("Copy file to archive...");
                        var commandFile = _fileSystem.Path.Combine(chdPrinterSettings.ExecPath, fileName + commandFileExtension);
                        _fileSystem.File.Copy(commandFile, _fileSystem.Path.Combine(chdPrinterSettings.ExecPath, "Archive", fileName + commandFileExtension));
                        _fileSystem.File.Delete(commandFile);
                        _fileSystem.File.Copy(resultFile, _fileSystem.Path.Combine(chdPrinterSettings.ExecPath, "Archive", resultSessionName + "." + chdPrinterSettings.ResultFileExtension));
                        _fileSystem.File.Delete(resultFile);
                    }

                    // Returned whether or not the printer reported success; callers decide by
                    // ResultCode being 0.
                    return result;
                }
                else
                {
                    //After 25s without a result, restart the printer's software once in case it stopped responding to new commands.
                    if (_chdPrinterSettings.Protocol != CHDProtocol.FPrintBulgaria && i == 25)
                    {
                        Logger.Info("Trying to reset printer's software due to not receiving a valid response.");
                        chdPrinterRunner.ReinitializeChdPrinterProcess();
                    }
                    // One second between checks gives the roughly 45-second limit of the loop.
                    Thread.Sleep(1000);
                }
            }

            // Reached only after all 45 passes found no file. The TimeoutException is not caught
            // anywhere in this class, so it propagates out of every print and report method.
            Logger.Error("Did not receive a valid response from a printer within 45s. Mark print as failed.");
            throw new TimeoutException("Printer did not return any result in 45 seconds.");
        }

        /// <summary>
        /// Translates the printer's numeric error code into fixed English text. Negative codes,
        /// including the -1 default, and any code not listed leave ErrorMessage as it was.
        /// </summary>
        private static void SetErrorMessage(SaleResult result)
        {
            if (result.ErrorCode < 0)
            {
                return;
            }

            switch (result.ErrorCode)
            {
                case 1:
                    result.ErrorMessage = "Input file syntax error";
                    break;
                case 2:
                    result.ErrorMessage = "Command line error";
                    break;
                case 3:
                    result.ErrorMessage = "INI-file error";
                    break;
                case 50:
                    result.ErrorMessage = "System error (Win32 API error)";
                    break;
                case 99:
                    result.ErrorMessage = "Internal error";
                    break;
                case 100:
                    result.ErrorMessage = "ECR is missing or in OFF state";
                    break;
                case 101:
                    result.ErrorMessage = "ECR is busy or has incorrect network ID";
                    break;
                case 102:
                    result.ErrorMessage = "ECR has bad activation code";
                    break;
                case 103:
                    result.ErrorMessage = "Unsupported ECR type";
                    break;
                case 104:
                    result.ErrorMessage = "Incorrect key-lock position (must be REG)";
                    break;
                case 105:
                    result.ErrorMessage = "Previous receipt not finished";
                    break;
                case 106:
                    result.ErrorMessage = "Current receipt not finished";
                    break;
                case 107:
                    result.ErrorMessage = "Receipt not started";
                    break;
                case 108:
                    result.ErrorMessage = "Receipt already finished";
                    break;
                case 150:
                    result.ErrorMessage = "ECR response lost";
                    break;
                case 151:
                    result.ErrorMessage = "Send error";
                    break;
                case 152:
                    result.ErrorMessage = "ECR is sending garbage all the time";
                    break;
                case 201:
                    result.ErrorMessage = "Receipt paper end";
                    break;
                case 202:
                    result.ErrorMessage = "Journal paper end";
                    break;
                case 203:
                    result.ErrorMessage = "Printer error";
                    break;
                case 250:
                    result.ErrorMessage = "Fiscal command error";
                    break;
                case 299:
                    result.ErrorMessage = "Other errors";
                    break;
            }
        }

        /// <summary>
        /// Gives text only for result codes 1, 2 and 101. Code 0 and any other code leave
        /// ResultMessage unset, so WaitForResult logs nothing for them.
        /// </summary>
        private static void SetResultMessage(SaleResult result)
        {
            switch (result.ResultCode)
            {
                case 1:
                    result.ResultMessage = "Input file syntax error";
                    break;
                case 2:
                    result.ResultMessage = "Communication error. No fiscal commands from the input file were send yet";
                    break;
                case 101:
                    result.ResultMessage = "Communication or fiscal command execution error. Some fiscal commands\r\nwere already send. It is possible that some recovery actions are necessary.";
                    break;
            }
        }

        /// <summary>
        /// The time comes from the injected clock rather than DateTime.Now and is passed through
        /// ToUnspecified before being stored in results.
        /// </summary>
        private DateTime GetPrintTime()
        {
            return _time.Now().ToUnspecified();
        }

        /// <summary>
        /// Case-insensitive, culture-invariant comparison of the selected printer with ChdPrinter;
        /// a null setting gives false.
        /// </summary>
        private bool IsChdPrinterSelected()
        {
            return "ChdPrinter".Equals(_settings.SelectedPrinter, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Does nothing under FPrintBulgaria. Otherwise it queues the cleanup on a task and returns
        /// at once. The lock and static flag let only the first task in the process archive and
        /// compress, and later tasks return without work.
        /// </summary>
        private void CleanFiles()
        {
            using var _ = LoggingManager.SetLogFileScope(LogFile.ReceiptPrinter, "ChdPrinterFileCleaner");
            if (_chdPrinterSettings.Protocol == CHDProtocol.FPrintBulgaria)
            {
                return;
            }

            Task.Factory.StartNew(() =>
            {
                lock (SyncRoot)
                {
                    if (_cleaned)
                    {
                        return;
                    }

                    // The flag is set before the work begins, so a cleanup that throws is logged
                    // and never attempted again in this process.
                    _cleaned = true;
                    try
                    {
                        chdPrinterCleaner.MoveFilesToArchive();
                        chdPrinterCleaner.CompressFiles();
                    }
                    catch (Exception exception)
                    {
                        Logger.Error(exception, "An exception occurred during file cleanup.");
                    }
                }
            });
        }
    }
}
