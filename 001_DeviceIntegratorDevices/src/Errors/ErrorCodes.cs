/*
 * Builds short error codes made of a per-device letter prefix followed by a number, for example
 * "TP" plus a thermal-printer error value. Each nested static class holds one device's prefix, and
 * some also translate device statuses into codes. PrefixMap links ErrorPrefixEnum values to those
 * prefixes for the generic CreateErrorCode overloads. The card supplier maps a pair of status
 * values, the fingerprint scanner maps a status enum, and the thermal printer runs receipt or
 * report results through an ordered chain of checks that ends in an Unknown code. Each code built
 * from a status is logged at debug level.
 */
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.Biometric;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto;
using DeviceIntegrator.Devices.TransactionTerminal;
using NLog;
using System;
using System.Collections.Generic;

namespace DeviceIntegrator.Devices.Errors
{
    public static class ErrorCodes
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// There is one entry per nested device class, sixteen in all. An ErrorPrefixEnum value
        /// missing from this map makes CreateErrorCode fall back to the enum's name as the prefix.
        /// </summary>
        private static readonly Dictionary<ErrorPrefixEnum, string> PrefixMap = new Dictionary<ErrorPrefixEnum, string>
        {
            { ErrorPrefixEnum.TransactionTerminal, TransactionTerminal.ErrorPrefix },
            { ErrorPrefixEnum.CardReader, CardReader.ErrorPrefix },
            { ErrorPrefixEnum.SignatureReader, SignatureReader.ErrorPrefix },
            { ErrorPrefixEnum.DocumentScanner, DocumentScanner.ErrorPrefix },
            { ErrorPrefixEnum.ThermalPrinter, ThermalPrinter.ErrorPrefix },
            { ErrorPrefixEnum.LocalOperations, LocalOperations.ErrorPrefix },
            { ErrorPrefixEnum.CardPrinter, CardPrinter.ErrorPrefix },
            { ErrorPrefixEnum.ConfigurationProvider, ConfigurationProvider.ErrorPrefix },
            { ErrorPrefixEnum.AccessServer, AccessServer.ErrorPrefix },
            { ErrorPrefixEnum.BookingTicketPrinter, BookingTicketPrinter.ErrorPrefix },
            { ErrorPrefixEnum.FingerprintScanner, FingerprintScanner.ErrorPrefix },
            { ErrorPrefixEnum.CardSupplier, CardSupplier.ErrorPrefix },
            { ErrorPrefixEnum.Backlight, Backlight.ErrorPrefix },
            { ErrorPrefixEnum.LockerManager, LockerManager.ErrorPrefix },
            { ErrorPrefixEnum.FiscalizationControl, FiscalizationControl.ErrorPrefix },
            { ErrorPrefixEnum.BarcodeReader, BarcodeReader.ErrorPrefix }
        };

        public static class CardSupplier
        {
            public const string ErrorPrefix = "CS";
            private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
            /// <summary>
            /// This is a two-level lookup. The outer key is the first status value and the inner
            /// key is the second. A pair resolves to a code only when both keys are present.
            /// </summary>
            private static readonly Dictionary<int, Dictionary<int, CardSupplierErrorCodeEnum>> Map = new Dictionary<int, Dictionary<int, CardSupplierErrorCodeEnum>>
            {
                { 0x30, new Dictionary<int, CardSupplierErrorCodeEnum>
                    {
                        { 0x31, CardSupplierErrorCodeEnum.UndefinedCommand },
                        { 0x32, CardSupplierErrorCodeEnum.WrongCommandData }
                    }
                },
                { 0x31, new Dictionary<int, CardSupplierErrorCodeEnum>
                    {
                        { 0x30, CardSupplierErrorCodeEnum.NoCard },
                        { 0x31, CardSupplierErrorCodeEnum.CardJam },
                        { 0x32, CardSupplierErrorCodeEnum.StackerError1 },
                        { 0x33, CardSupplierErrorCodeEnum.StackerError2 },
                        { 0x34, CardSupplierErrorCodeEnum.PlateJam },
                        { 0x35, CardSupplierErrorCodeEnum.PlateEncoderError },
                        { 0x36, CardSupplierErrorCodeEnum.RfCommunicationError }
                    }
                }
            };

            /// <summary>
            /// Keys are full codes including the prefix. The comparer ignores case, so "cs3" finds
            /// the same entry as "CS3".
            /// </summary>
            private static readonly Dictionary<string, string> DescriptionMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                {"CS1", "undefined command"},
                {"CS2", "wrong command data"},
                {"CS3", "no card"},
                {"CS4", "card jam"},
                {"CS5", "stacket error 1"},
                {"CS6", "stacket error 2"},
                {"CS7", "plate jam"},
                {"CS8", "plate encoder error"},
                {"CS9", "RF communication error"}
            };

            /// <summary>
            /// Codes not in DescriptionMap give "unknown". A null errorCode makes the dictionary
            /// lookup throw ArgumentNullException.
            /// </summary>
            public static string GetErrorCodeDescription(string errorCode)
            {
                if (DescriptionMap.TryGetValue(errorCode, out var description))
                {
                    return description;
                }
                return "unknown";
            }

            /// <summary>
            /// A known first value with an unknown second value still falls through to the Unknown
            /// code. The result is "CS" followed by the enum's numeric value.
            /// </summary>
            public static string CreateFromStatus(int codeOne, int codeTwo)
            {
                if (Map.TryGetValue(codeOne, out var level2Map))
                {
                    if (level2Map.TryGetValue(codeTwo, out var errorCode))
                    {
                        // The cast to short makes the code print the enum's number rather than its
                        // name.
                        var message = $"{ErrorPrefix}{(short)errorCode}";
                        Logger.Debug("Converted card supplier error code {0}/{1} to {2}({3})", codeOne, codeTwo, message, errorCode.ToString("G"));
                        return message;
                    }
                }
                Logger.Debug("Unable to convert the card supplier error code {0}/{1} to card supplier error code enum", codeOne, codeTwo);
                return $"{ErrorPrefix}{(short)CardSupplierErrorCodeEnum.Unknown}";
            }
        }

        public static class TransactionTerminal
        {
            public const string ErrorPrefix = "TT";

            /// <summary>
            /// No table is used here. The code is simply "TT" followed by the numeric value of the
            /// transaction status.
            /// </summary>
            public static string CreateFromStatus(TransactionStatusOut status)
            {
                return $"{ErrorPrefix}{(short)status}";
            }
        }

        public static class FingerprintScanner
        {
            public const string ErrorPrefix = "FS";
            /// <summary>
            /// These two codes are fixed numbers, 1 and 2. The other fingerprint cases take their
            /// numbers from FingerprintScannerErrorCodeEnum.
            /// </summary>
            public const short DeviceError = 1;
            public const short InsufficientQuality = 2;

            public static string CreateFromStatus(FingerprintOperationStatus status)
            {
                var errorCodeMessage = GetStatusErrorMessage(status);

                Logger.Debug("Created error code message '{0}' for status {1}", errorCodeMessage, status.ToString());

                return errorCodeMessage;
            }

            /// <summary>
            /// Only three statuses get specific codes. Every other status, including any later enum
            /// additions, maps to the Unknown code.
            /// </summary>
            private static string GetStatusErrorMessage(FingerprintOperationStatus status)
            {
                switch (status)
                {
                    case FingerprintOperationStatus.ReaderNotDetected:
                        return FormatMessage(ErrorPrefix, (short)FingerprintScannerErrorCodeEnum.NotDetected);
                    case FingerprintOperationStatus.DeviceError:
                        return FormatMessage(ErrorPrefix, DeviceError);
                    case FingerprintOperationStatus.InsufficientQuality:
                        return FormatMessage(ErrorPrefix, InsufficientQuality);
                    default:
                        return FormatMessage(ErrorPrefix, (short)FingerprintScannerErrorCodeEnum.Unknown);
                }
            }

            private static string FormatMessage(string errorPrefix, short code)
            {
                return $"{errorPrefix}{code}";
            }
        }

        public static class ThermalPrinter
        {
            public const string ErrorPrefix = "TP";

            /// <summary>
            /// Checks run in a fixed order of precedence, and only the first match is reported. The
            /// order is: the explicit ErrorCode, then the printer status, then the validation flags
            /// (cashier, till name, system number, positions), and finally Unknown.
            /// </summary>
            public static string CreateFromReceiptResult(ReceiptResultDto receiptResult)
            {
                var errorMessage = string.Empty;

                if (!string.IsNullOrWhiteSpace(receiptResult.ErrorCode))
                    errorMessage = receiptResult.ErrorCode.Contains(ErrorPrefix) ? receiptResult.ErrorCode : ErrorPrefix + receiptResult.ErrorCode;

                // A null printer status yields null here, which the next IsNullOrWhiteSpace check
                // treats as empty.
                if (string.IsNullOrWhiteSpace(errorMessage))
                    errorMessage = receiptResult.PrinterStatusDto != null ? ProcessPrinterStatus(ErrorPrefix, receiptResult.PrinterStatusDto) : null;

                if (string.IsNullOrWhiteSpace(errorMessage) && receiptResult.ValidationResult != null)
                {
                    if (!receiptResult.ValidationResult.IsEmployeeNameValid)
                        errorMessage = CreateFromStatus(ErrorPrefix, ThermalPrinterErrorCodeEnum.InvalidCashier);

                    else if (!receiptResult.ValidationResult.IsTillNameValid)
                        errorMessage = CreateFromStatus(ErrorPrefix, ThermalPrinterErrorCodeEnum.InvalidTillName);

                    else if (!receiptResult.ValidationResult.IsSystemNumberValid)
                        errorMessage = CreateFromStatus(ErrorPrefix, ThermalPrinterErrorCodeEnum.InvalidSystemNumber);

                    else if (receiptResult.ValidationResult.InvalidPositions.Count > 0)
                        errorMessage = CreateFromStatus(ErrorPrefix, ThermalPrinterErrorCodeEnum.InvalidPositions);
                }

                if (string.IsNullOrWhiteSpace(errorMessage))
                    errorMessage = CreateFromStatus(ErrorPrefix, ThermalPrinterErrorCodeEnum.Unknown);

                return errorMessage;
            }

            /// <summary>
            /// Precedence here is printer status first, then validation in the order till name,
            /// cashier, shift name, amount. Next comes the printer's raw error code and message,
            /// and last the Unknown code. A null Validation makes every comparison false, so
            /// control moves on to the printer message.
            /// </summary>
            public static string CreateFromReportResult(ReportResultDto reportResult)
            {
                string errorMessage = ProcessPrinterStatus(ErrorPrefix, reportResult.PrinterStatus);

                if (string.IsNullOrWhiteSpace(errorMessage))
                {
                    if (reportResult.Validation?.TillName == DeviceIntegrator.Devices.ReceiptPrinter.Dto.ValidationResult.Invalid)
                        errorMessage = CreateFromStatus(ErrorPrefix, ThermalPrinterErrorCodeEnum.InvalidTillName);

                    else if (reportResult.Validation?.Cashier == DeviceIntegrator.Devices.ReceiptPrinter.Dto.ValidationResult.Invalid)
                        errorMessage = CreateFromStatus(ErrorPrefix, ThermalPrinterErrorCodeEnum.InvalidCashier);

                    else if (reportResult.Validation?.ShiftName == DeviceIntegrator.Devices.ReceiptPrinter.Dto.ValidationResult.Invalid)
                        errorMessage = CreateFromStatus(ErrorPrefix, ThermalPrinterErrorCodeEnum.InvalidShiftName);

                    else if (reportResult.Validation?.Amount == DeviceIntegrator.Devices.ReceiptPrinter.Dto.ValidationResult.Invalid)
                        errorMessage = CreateFromStatus(ErrorPrefix, ThermalPrinterErrorCodeEnum.InvalidAmount);
                    else if (reportResult.PrinterStatus?.ErrorMessage != null)
                    {
                        // This branch adds no "TP" prefix. An ErrorCode of 5 with the message
                        // "Paper" gives "5-Paper", and a null ErrorCode gives "-Paper".
                        errorMessage = $"{reportResult.PrinterStatus?.ErrorCode}-{reportResult.PrinterStatus?.ErrorMessage}";
                    }
                }

                if (string.IsNullOrWhiteSpace(errorMessage))
                    errorMessage = CreateFromStatus(ErrorPrefix, ThermalPrinterErrorCodeEnum.Unknown);

                Logger.Debug("Created error code message '{0}' for printer report {1}", errorMessage, reportResult.Dump());

                return errorMessage;
            }

            /// <summary>
            /// The DLE status takes precedence. Any non-default DLE value other than the three
            /// listed returns empty, and the ENQ status is then never examined. ENQ is checked only
            /// when DLE holds its default value.
            /// </summary>
            private static string ProcessPrinterStatus(string errorPrefix, PrinterStatusDto status)
            {
                if (status == null)
                    return string.Empty;

                if (status.DleStatus != default(DleStatus))
                {
                    switch (status.DleStatus)
                    {
                        case DleStatus.DriverError:
                            return CreateFromStatus(errorPrefix, ThermalPrinterErrorCodeEnum.DriverError);
                        case DleStatus.EndOfPaper:
                            return CreateFromStatus(errorPrefix, ThermalPrinterErrorCodeEnum.EndOfPaper);
                        case DleStatus.PrinterInOfflineMode:
                            return CreateFromStatus(errorPrefix, ThermalPrinterErrorCodeEnum.PrinterOffline);
                        default:
                            return string.Empty;
                    }
                }

                if (status.EnqStatus == EnqStatus.Error)
                    return CreateFromStatus(errorPrefix, ThermalPrinterErrorCodeEnum.InvalidEnqStatus);

                return string.Empty;
            }

            /// <summary>
            /// The enum's numeric value is appended to the prefix, and the mapping is logged with
            /// the status name.
            /// </summary>
            private static string CreateFromStatus(string errorPrefix, ThermalPrinterErrorCodeEnum status)
            {
                var errorCodeMessage = FormatMessage(errorPrefix, (short)status);
                Logger.Debug("Created error code message '{0}' for status {1}", errorCodeMessage, status.ToString());
                return errorCodeMessage;
            }

            private static string FormatMessage(string errorPrefix, short code)
            {
                return $"{errorPrefix}{code}";
            }
        }

        public static class AccessServer
        {
            public const string ErrorPrefix = "AS";
        }

        public static class Backlight
        {
            public const string ErrorPrefix = "BL";
        }

        public static class BarcodeReader
        {
            public const string ErrorPrefix = "BR";
        }

        public static class BookingTicketPrinter
        {
            public const string ErrorPrefix = "BTP";
            /// <summary>
            /// The code is kept as a string, which fits the string overload of CreateErrorCode.
            /// </summary>
            public const string PrinterNotSelected = "1";
        }

        public static class CardPrinter
        {
            public const string ErrorPrefix = "CP";
            public const string PrinterNotSelected = "1";
        }

        public static class CardReader
        {
            public const string ErrorPrefix = "CR";
        }

        public static class ConfigurationProvider
        {
            public const string ErrorPrefix = "CG";
        }

        public static class DocumentScanner
        {
            public const string ErrorPrefix = "DS";
        }

        public static class LocalOperations
        {
            public const string ErrorPrefix = "LO";
        }

        public static class SignatureReader
        {
            public const string ErrorPrefix = "SR";
        }

        public static class FiscalizationControl
        {
            public const string ErrorPrefix = "FC";
        }

        public static class LockerManager
        {
            public const string ErrorPrefix = "LM";
            public const string GatBadResponse = "1";
            public const string GatUnkownAuthorizationRecordId = "2";
        }

        /// <summary>
        /// Convert.ToInt16 needs a value within the range of short, or it throws OverflowException.
        /// An enum value of 7 with ErrorPrefixEnum.ThermalPrinter gives "TP7".
        /// </summary>
        public static string CreateErrorCode<T>(ErrorPrefixEnum prefixEnum, T code) where T : struct, IConvertible
        {
            string errorCode = CreateErrorCode(prefixEnum, Convert.ToInt16(code).ToString());
            Logger.Debug("Created error code message '{0}' for {1}", errorCode,
                new { prefixEnum = prefixEnum.ToString(), codeType = typeof(T).FullName, code = code.ToString() }.Dump());
            return errorCode;
        }

        /// <summary>
        /// Any prefix enum value not found in PrefixMap logs a warning and uses its own name
        /// instead. A value named Foo with code "3" would give "Foo3".
        /// </summary>
        public static string CreateErrorCode(ErrorPrefixEnum prefixEnum, string code)
        {
            if (!PrefixMap.TryGetValue(prefixEnum, out var prefix))
            {
                Logger.Warn("Missing prefix for enum {0}", prefixEnum.ToString());
                return prefixEnum.ToString() + code;
            }
            return prefix + code;
        }
    }
}
