/*
 * Drives a thermal receipt printer over a serial port to print day, shift and cash-state reports,
 * cash withdrawals and deposits, and free-form user confirmation slips. Most print methods follow
 * the same order. They check the printer for errors, cancel any open receipt and drain leftover
 * input with ReadExisting. They then write one or more commands built by
 * ThermalCommandHelper.CreateCommand, with a further error check after each write. The printer
 * settings choose between command forms that carry or omit till and cashier text, and between two
 * forms of the user-number line. No print method lets an exception escape: a PrinterException
 * becomes a result holding its printer status, any other exception becomes a result with only
 * ErrorOccurred set, and a failed ValidateData check returns its validation before the report
 * command is written.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Exceptions;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.SerialPort;
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Linq;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal
{
    [Dependency]
    public class PosnetThermalReportProvider : IPosnetThermalReportProvider
    {
        /// <summary>
        /// Called before and after each command write; a PrinterException thrown from any step ends
        /// in the catch block that copies its PrinterStatusDto into the result.
        /// </summary>
        private readonly IPosnetErrorHandlingProvider _posnetErrorHandlingProvider;
        /// <summary>
        /// IsInnova selects the shorter command forms without till and cashier text; IsNovitus
        /// selects the user-number line without the leading "22;".
        /// </summary>
        private readonly IPosnetThermalPrinterSettings _posnetThermalPrinterSettings;
        /// <summary>
        /// Invoked ahead of each report's command sequence; in the deposit flow it is reached only
        /// through PrintUserConfirmationInner.
        /// </summary>
        private readonly ICancelReceiptProvider cancelReceiptProvider;

        public PosnetThermalReportProvider(
            IPosnetErrorHandlingProvider posnetErrorHandlingProvider,
            IPosnetThermalPrinterSettings posnetThermalPrinterSettings,
            ICancelReceiptProvider cancelReceiptProvider)
        {
            _posnetErrorHandlingProvider = posnetErrorHandlingProvider;
            _posnetThermalPrinterSettings = posnetThermalPrinterSettings;
            this.cancelReceiptProvider = cancelReceiptProvider;
        }

        /// <summary>
        /// Validates cashier and till name but not shift name, then sends one day-report command.
        /// The date is written as a two-digit year, month and day without zero padding, so 15 March
        /// 2024 gives "1;24;3;15#r". A new ReportResultDto with no fields set means the command was
        /// written and the error check after it passed.
        /// </summary>
        public ReportResultDto PrintDayReport(ISerialPort serial, ReportDto report)
        {
            try
            {
                Logger.Debug("Printing day report {0}", report.Dump());
                _posnetErrorHandlingProvider.CheckError(serial);
                var validation = ValidateData(report, true, true, false);
                if (!validation.IsValid)
                {
                    Logger.Debug("The day report is not valid for printing {0}", validation.Dump());
                    return new ReportResultDto
                    {
                        Validation = validation,
                        ErrorOccurred = true
                    };
                }

                cancelReceiptProvider.CancelPreviousReceipt(serial);

                ThermalCommandHelper.ReadExisting(serial);
                byte[] command = null;
                if (_posnetThermalPrinterSettings.IsInnova == false)
                {
                    // Non-Innova printers get till name and cashier appended, each ended by a
                    // carriage return; the Innova form stops after the date, although validation
                    // still requires both values.
                    command = ThermalCommandHelper.CreateCommand("1;" + (report.Date.Year % 100) + ";" + report.Date.Month + ";" + report.Date.Day + "#r" + report.TillName + "\r" + report.Cashier + "\r");
                }
                else
                {
                    command = ThermalCommandHelper.CreateCommand("1;" + (report.Date.Year % 100) + ";" + report.Date.Month + ";" + report.Date.Day + "#r");
                }
                Logger.Debug("PrintDayReport command created");
                serial.Write(command, 0, command.Length);
                Logger.Debug("PrintDayReport sent command to serial port");
                _posnetErrorHandlingProvider.CheckError(serial);
                return new ReportResultDto();
            }
            catch (PrinterException ex)
            {
                // PrinterException is caught before the general handler so the printer status
                // reaches the caller; the handler below sets only ErrorOccurred.
                Logger.Error(ex, "Printer exception occurred on printing day report");
                return new ReportResultDto
                {
                    PrinterStatus = ex.PrinterStatusDto,
                    ErrorOccurred = true
                };
            }
            catch (Exception ex)
            {
                Logger.Debug(ex, "Exception occured on printing day report");
                return new ReportResultDto
                {
                    ErrorOccurred = true
                };
            }
        }

        /// <summary>
        /// Checks cashier, till and shift name. Unlike the day report, validation runs before the
        /// first printer error check, so an invalid report returns without touching the port.
        /// </summary>
        public ReportResultDto PrintShiftReport(ISerialPort serial, ReportDto report)
        {
            try
            {
                Logger.Debug("Printing shift report {0}", report.Dump());
                var validation = ValidateData(report, true, true, true);
                if (!validation.IsValid)
                {
                    Logger.Debug("The shift report is not valid for printing {0}", validation.Dump());
                    return new ReportResultDto
                    {
                        Validation = validation,
                        ErrorOccurred = true
                    };
                }
                _posnetErrorHandlingProvider.CheckError(serial);
                cancelReceiptProvider.CancelPreviousReceipt(serial);

                ThermalCommandHelper.ReadExisting(serial);
                byte[] command = null;
                if (_posnetThermalPrinterSettings.IsInnova == false)
                {
                    // Fields are separated by carriage returns, e.g. shift S1, cashier C1, till T1
                    // give "0#kS1\rC1\rT1\r"; the Innova form drops the till name.
                    command = ThermalCommandHelper.CreateCommand("0#k" + report.ShiftName + "\r" + report.Cashier + "\r" + report.TillName + "\r");
                }
                else
                {
                    command = ThermalCommandHelper.CreateCommand("0#k" + report.ShiftName + "\r" + report.Cashier + "\r");
                }
                serial.Write(command, 0, command.Length);
                _posnetErrorHandlingProvider.CheckError(serial);
                return new ReportResultDto();
            }
            catch (PrinterException e)
            {
                Logger.Error(e, "Printer exception occurred on printing shift report");
                return new ReportResultDto
                {
                    PrinterStatus = e.PrinterStatusDto,
                    ErrorOccurred = true
                };
            }
            catch (Exception ex)
            {
                Logger.Debug(ex, "Exception occured on printing shift report");
                return new ReportResultDto
                {
                    ErrorOccurred = true
                };
            }
        }

        /// <summary>
        /// Prints a slip in this order: an opening command, one line per report line, optional
        /// additional lines and amount, a blank line, the user-number line and a final fixed
        /// command. No ValidateData check is made. Every write is followed by an error check, so
        /// the first printer error stops the slip part-way and is returned as a result.
        /// </summary>
        public ReportResultDto PrintUserConfirmation(ISerialPort serial, ReportDto report)
        {
            try
            {
                Logger.Debug("Printing user confirmation {0}", report.Dump());
                _posnetErrorHandlingProvider.CheckError(serial);
                cancelReceiptProvider.CancelPreviousReceipt(serial);

                ThermalCommandHelper.ReadExisting(serial);
                var command = ThermalCommandHelper.CreateCommand("0;22;2$w");
                serial.Write(command, 0, command.Length);
                _posnetErrorHandlingProvider.CheckError(serial);

                foreach (var line in report.Lines)
                {
                    // Each item line is held to 30 characters by shortening the name, never the
                    // quantity and amount. If total is 12 characters, e.g. " x 2 = 10.50", names
                    // longer than 18 characters are cut to 18.
                    var total = " x " + line.Quantity + " = " + line.Amount;

                    var name = line.Name.Length > 30 - total.Length ? line.Name.Substring(0, 30 - total.Length) : line.Name;
                    var finalLine = name + total;

                    var replaced = ThermalCommandHelper.ReplaceSpecialChars(finalLine);

                    command = ThermalCommandHelper.CreateCommand("22;14$w" + replaced + "\r");
                    serial.Write(command, 0, command.Length);
                    _posnetErrorHandlingProvider.CheckError(serial);
                }

                // A blank separator line is written only when something follows the item lines.
                // AdditionalLines is read directly, so a null array throws and is reported through
                // the general catch.
                if (report.AdditionalLines.Length > 0 || report.Amount > 0)
                {
                    command = ThermalCommandHelper.CreateCommand("22;255$w");
                    serial.Write(command, 0, command.Length);
                    _posnetErrorHandlingProvider.CheckError(serial);
                }

                foreach (var line in report.AdditionalLines)
                {
                    // Blank or whitespace-only entries produce an empty-line command instead of
                    // text.
                    if (string.IsNullOrWhiteSpace(line))
                    {
                        command = ThermalCommandHelper.CreateCommand("22;255$w");
                    }
                    else
                    {
                        var replaced = ThermalCommandHelper.ReplaceSpecialChars(line);
                        // Here the cut is made after ReplaceSpecialChars, so the text sent is at
                        // most 30 characters before its carriage return.
                        if (replaced.Length > 30)
                        {
                            replaced = replaced.Substring(0, 30);
                        }

                        command = ThermalCommandHelper.CreateCommand("22;14$w" + replaced + "\r");
                    }
                    
                    serial.Write(command, 0, command.Length);
                    _posnetErrorHandlingProvider.CheckError(serial);
                }

                // Zero or negative amounts print nothing. The value always gets two decimals and a
                // dot separator whatever the culture, so 12.5 becomes "12.50".
                if (report.Amount > 0)
                {
                    command = ThermalCommandHelper.CreateCommand("22;14$w" + report.Amount.ToString("0.00", new NumberFormatInfo
                    {
                        NumberDecimalSeparator = "."
                    }) + "\r");
                    serial.Write(command, 0, command.Length);
                    _posnetErrorHandlingProvider.CheckError(serial);
                }

                command = ThermalCommandHelper.CreateCommand("22;255$w");
                serial.Write(command, 0, command.Length);
                _posnetErrorHandlingProvider.CheckError(serial);

                // The same user-number text, followed by a carriage return, is sent with or
                // without the "22;" prefix depending on IsNovitus.
                if (!_posnetThermalPrinterSettings.IsNovitus)
                {
                    command = ThermalCommandHelper.CreateCommand("22;254;0$w" + report.UserNumber + "\r");
                }
                else
                {
                    command = ThermalCommandHelper.CreateCommand("254;0$w" + report.UserNumber + "\r");
                }
                
                serial.Write(command, 0, command.Length);
                _posnetErrorHandlingProvider.CheckError(serial);

                command = ThermalCommandHelper.CreateCommand("1;22;0;0$w");
                serial.Write(command, 0, command.Length);
                _posnetErrorHandlingProvider.CheckError(serial);
                return new ReportResultDto();
            }
            catch (PrinterException e)
            {
                Logger.Error(e, "Printer exception occurred on printing user confirmation");
                return new ReportResultDto
                {
                    PrinterStatus = e.PrinterStatusDto,
                    ErrorOccurred = true
                };
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on printing user confirmation");
                return new ReportResultDto
                {
                    ErrorOccurred = true
                };
            }
        }

        /// <summary>
        /// Validates cashier and till name and sends one command. The error check and the cancel of
        /// the previous receipt run before validation, so an invalid report still cancels an open
        /// receipt.
        /// </summary>
        public ReportResultDto PrintCashState(ISerialPort serial, ReportDto report)
        {
            try
            {
                Logger.Debug("Printing cash state {0}", report.Dump());
                _posnetErrorHandlingProvider.CheckError(serial);
                cancelReceiptProvider.CancelPreviousReceipt(serial);

                var validation = ValidateData(report, true, true, false);
                if (!validation.IsValid)
                {
                    Logger.Debug("The cash report is not valid for printing {0}", validation.Dump());
                    return new ReportResultDto
                    {
                        Validation = validation,
                        ErrorOccurred = true
                    };
                }

                // Read existing before using the printer to make sure there isn't a leftover response waiting
                ThermalCommandHelper.ReadExisting(serial);

                byte[] command = null;
                if (_posnetThermalPrinterSettings.IsInnova == false)
                {
                    command = ThermalCommandHelper.CreateCommand("1#t" + report.TillName + "\r" + report.Cashier + "\r");
                }
                else
                {
                    // Innova printers get the bare command with no till or cashier text.
                    command = ThermalCommandHelper.CreateCommand("1#t");
                }
                Logger.Debug("Sending report print command");
                serial.Write(command);
                _posnetErrorHandlingProvider.CheckError(serial);

                return new ReportResultDto();
            }
            catch (PrinterException e)
            {
                Logger.Error(e, "Printer exception occurred on printing day report");
                return new ReportResultDto
                {
                    PrinterStatus = e.PrinterStatusDto,
                    ErrorOccurred = true
                };
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on printing cash state report");
                return new ReportResultDto
                {
                    ErrorOccurred = true
                };
            }
        }

        /// <summary>
        /// Refuses the withdrawal when the printer's cash state cannot be read or is below the
        /// requested amount, returning a validation with only Amount set to Invalid. Example: with
        /// a cash state of 100.00, an amount of 150 is refused, while 80 sends "1#d80.00/"
        /// followed, on non-Innova printers, by till name and cashier.
        /// </summary>
        public ReportResultDto PrintCashWithdraw(ISerialPort serial, ReportDto report)
        {
            try
            {
                Logger.Debug("Printing cash withdraw report {0}", report.Dump());
                _posnetErrorHandlingProvider.CheckError(serial);
                cancelReceiptProvider.CancelPreviousReceipt(serial);

                var validation = ValidateData(report, true, true, false);
                if (!validation.IsValid)
                {
                    Logger.Debug("The cash withdraw report is not valid for printing {0}", validation.Dump());
                    return new ReportResultDto
                    {
                        Validation = validation,
                        ErrorOccurred = true
                    };
                }

                // Read existing before using the printer to make sure there isn't a leftover response waiting
                ThermalCommandHelper.ReadExisting(serial);

                // When TryGetCashState fails it sets cashState to zero, so in that case the logged
                // value is 0.
                if (TryGetCashState(serial, out var cashState) == false || cashState < report.Amount)
                {
                    Logger.Error("Nie można wydrukować zmniejszyć stanu kasy drukarki. Wpisana kwota jest mniejsza niż stan kasy ({0}).", cashState);
                    return new ReportResultDto
                    {
                        ErrorOccurred = true,
                        Validation = new ReportValidationDto { Amount = ValidationResult.Invalid }
                    };
                }

                byte[] command = null;
                if (_posnetThermalPrinterSettings.IsInnova == false)
                {
                    command = ThermalCommandHelper.CreateCommand(string.Format("1#d" + report.Amount.ToString("0.00", new NumberFormatInfo
                    {
                        NumberDecimalSeparator = "."
                    }) + "/" + report.TillName + "\r" + report.Cashier + "\r"));
                }
                else
                {
                    command = ThermalCommandHelper.CreateCommand(string.Format("1#d" + report.Amount.ToString("0.00", new NumberFormatInfo
                    {
                        NumberDecimalSeparator = "."
                    }) + "/"));
                }
                
                serial.Write(command, 0, command.Length);
                _posnetErrorHandlingProvider.CheckError(serial);

                return new ReportResultDto();
            }
            catch (PrinterException e)
            {
                Logger.Error(e, "Printer exception occurred on printing cash withdraw report");
                return new ReportResultDto
                {
                    PrinterStatus = e.PrinterStatusDto,
                    ErrorOccurred = true
                };
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on printing cash withdraw report");
                return new ReportResultDto
                {
                    ErrorOccurred = true
                };
            }
        }

        /// <summary>
        /// Runs no ValidateData check. Unless IsDeposit is true, it also skips the error check and
        /// receipt cancel before its own command. When IsDeposit is true, a confirmation slip is
        /// printed first through PrintUserConfirmationInner, and the deposit command is then sent
        /// with the amount in two-decimal dot format.
        /// </summary>
        public ReportResultDto PrintCashDeposit(ISerialPort serial, ReportDto report)
        {
            try
            {
                Logger.Debug("Printing cash deposit {0}", report.Dump());
                if (report.IsDeposit == true)
                {
                    // The slip has fixed text lines, the amount, the UserNumber as description,
                    // and the transaction id split over two lines, with empty entries becoming
                    // blank lines.
                    var lines = new List<string>();
                    lines.Add("");
                    lines.Add("Wpłata na konto depozytowe");
                    lines.Add("");
                    lines.Add("Kwota wpłaty: " + report.Amount.ToString("0.00", new NumberFormatInfo
                    {
                        NumberDecimalSeparator = "."
                    }));
                    lines.Add("Opis: " + report.UserNumber);
                    lines.Add("");
                    // TransactionId must parse as a GUID. The "N" format yields 32 hex digits
                    // without hyphens, printed as two 16-character lines. A missing or malformed
                    // id throws, so neither the slip nor the deposit command is sent and the
                    // general catch returns an error.
                    var transactionIdGroup = Guid.Parse(report.TransactionId).ToString("N");
                    lines.Add(transactionIdGroup.Substring(0, 16));
                    lines.Add(transactionIdGroup.Substring(16));

                    // The slip's user number is "de-" plus the first 10 hex digits, 13 characters
                    // in all.
                    var userNumber = "de-" + transactionIdGroup.Substring(0, 10);

                    // PrintUserConfirmationInner has no catch of its own, so a printer error on
                    // the slip skips the deposit command and lands in the catch blocks below.
                    PrintUserConfirmationInner(serial, userNumber, lines.ToArray());
                }

                byte[] command = null;

                if (_posnetThermalPrinterSettings.IsInnova == false)
                {
                    command = ThermalCommandHelper.CreateCommand(string.Format("1#i" + report.Amount.ToString("0.00", new NumberFormatInfo
                    {
                        NumberDecimalSeparator = "."
                    }) + "/" + report.TillName + "\r" + report.Cashier + "\r"));
                }
                else
                {
                    // Innova printers get only the amount and trailing slash, without till and
                    // cashier.
                    command = ThermalCommandHelper.CreateCommand(string.Format("1#i" + report.Amount.ToString("0.00", new NumberFormatInfo
                    {
                        NumberDecimalSeparator = "."
                    }) + "/" ));
                }
                
                serial.Write(command, 0, command.Length);
                _posnetErrorHandlingProvider.CheckError(serial);

                return new ReportResultDto();
            }
            catch (PrinterException e)
            {
                Logger.Error(e, "Printer exception occurred on printing cash deposit report");
                return new ReportResultDto
                {
                    PrinterStatus = e.PrinterStatusDto,
                    ErrorOccurred = true
                };
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on printing cash deposit report");
                return new ReportResultDto
                {
                    ErrorOccurred = true
                };
            }
        }

        /// <summary>
        /// Sends the cash-state query and parses the second-to-last slash-separated field of the
        /// reply with the invariant culture. Any exception or unusable reply returns false with
        /// cashState set to zero, so callers need not catch anything.
        /// </summary>
        private static bool TryGetCashState(ISerialPort serial, out decimal cashState)
        {
            try
            {
                Logger.Debug("Getting cash state");
                ThermalCommandHelper.ReadExisting(serial);
                var command = ThermalCommandHelper.CreateCommand("23#s");
                serial.Write(command, 0, command.Length);

                var response = serial.ReadTo("\x1b\\");
                // A reply starting with "\x1bP0#Z" is skipped and the next reply up to the same
                // terminator is read instead; at most one such reply is skipped.
                if (response.StartsWith("\x1bP0#Z"))
                {
                    response = serial.ReadTo("\x1b\\");
                }
                if (!response.StartsWith("\x1bP"))
                {
                    Logger.Error("GetCashState error 2");
                    cashState = default(decimal);
                    return false;
                }

                var responseParts = response.Split(new[] { '/' });
                Logger.Debug("Get cash state command response: {0}", responseParts.Dump());
                // For a reply split as A/B/C the field B is used; with fewer than three parts the
                // empty string is parsed, which fails and returns false.
                var part = responseParts.Length > 2 ? responseParts[responseParts.Length - 2].Trim() : string.Empty;
                if (decimal.TryParse(part, NumberStyles.Any, CultureInfo.InvariantCulture, out cashState) == false)
                {
                    Logger.Debug("Failed to parse '{0}' to decimal", part);
                    cashState = default(decimal);
                    return false;
                }
                Logger.Debug("Returning cash state {0}", cashState);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception occurred on getting cash state");
                cashState = default(decimal);
                return false;
            }
        }

        /// <summary>
        /// Flags an absent field as NotRequired. Checked fields are Ok only when non-null and
        /// within the length limits: cashier 1 to 17, till and shift 1 to 8. Amount is always
        /// NotRequired here.
        /// </summary>
        private static ReportValidationDto ValidateData(ReportDto report, bool checkCashier, bool checkTillName, bool checkShiftName)
        {
            var result = new ReportValidationDto { Amount = ValidationResult.NotRequired };

            if (checkCashier)
            {
                // Null is tested first, so the Length checks never run on a null string; a cashier
                // of 18 characters is Invalid.
                result.Cashier = report.Cashier != null && report.Cashier.Length <= 17 && report.Cashier.Length >= 1
                    ? ValidationResult.Ok
                    : ValidationResult.Invalid;
            }
            else
            {
                result.Cashier = ValidationResult.NotRequired;
            }

            if (checkTillName)
            {
                result.TillName = report.TillName != null && report.TillName.Length <= 8 && report.TillName.Length >= 1
                    ? ValidationResult.Ok
                    : ValidationResult.Invalid;
            }
            else
            {
                result.TillName = ValidationResult.NotRequired;
            }

            if (checkShiftName)
            {
                result.ShiftName = report.ShiftName != null && report.ShiftName.Length <= 8 && report.ShiftName.Length >= 1
                    ? ValidationResult.Ok
                    : ValidationResult.Invalid;
            }
            else
            {
                result.ShiftName = ValidationResult.NotRequired;
            }

            return result;
        }

        /// <summary>
        /// Follows the same slip sequence as PrintUserConfirmation, but for prepared text lines and
        /// without item lines, amount or a catch block, so any exception propagates to the caller.
        /// Lines longer than 30 characters after ReplaceSpecialChars are cut to 30.
        /// </summary>
        private void PrintUserConfirmationInner(ISerialPort serial, string userNumber, string[] lines)
        {
            _posnetErrorHandlingProvider.CheckError(serial);
            cancelReceiptProvider.CancelPreviousReceipt(serial);

            ThermalCommandHelper.ReadExisting(serial);
            var command = ThermalCommandHelper.CreateCommand("0;22;2$w");
            serial.Write(command, 0, command.Length);
            _posnetErrorHandlingProvider.CheckError(serial);

            foreach (var line in lines)
            {
                if (string.IsNullOrWhiteSpace(line))
                {
                    command = ThermalCommandHelper.CreateCommand("22;255$w");
                }
                else
                {
                    var replaced = ThermalCommandHelper.ReplaceSpecialChars(line);
                    if (replaced.Length > 30)
                    {
                        replaced = replaced.Substring(0, 30);
                    }

                    command = ThermalCommandHelper.CreateCommand("22;14$w" + replaced + "\r");
                }
                
                serial.Write(command, 0, command.Length);
                _posnetErrorHandlingProvider.CheckError(serial);
            }

            command = ThermalCommandHelper.CreateCommand("22;255$w");
            serial.Write(command, 0, command.Length);
            _posnetErrorHandlingProvider.CheckError(serial);
            if (!_posnetThermalPrinterSettings.IsNovitus)
            {
                command = ThermalCommandHelper.CreateCommand("22;254;0$w" + userNumber + "\r");
            }
            else
            {
                command = ThermalCommandHelper.CreateCommand("254;0$w" + userNumber + "\r");
            }
            serial.Write(command, 0, command.Length);
            _posnetErrorHandlingProvider.CheckError(serial);

            command = ThermalCommandHelper.CreateCommand("1;22;0;0$w");
            serial.Write(command, 0, command.Length);
            _posnetErrorHandlingProvider.CheckError(serial);
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
