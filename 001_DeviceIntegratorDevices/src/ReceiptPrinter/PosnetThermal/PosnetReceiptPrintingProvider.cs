/*
 * Prints fiscal receipts on a thermal printer over a serial link, and recovers receipts whose
 * earlier printing was interrupted. The receipt number read just before the payment command is
 * stored in a local record. A second read afterwards shows whether the printer advanced its
 * counter. When the second number is exactly one higher, the receipt counts as printed. This
 * comparison drives Repair, which confirms the payment through the station's web API, and
 * HandlePrinterError. Every printer exchange drains the port buffer, writes one command and then
 * checks errors or reads a reply ending in ESC and backslash.
 */
using Quaratro.Common;
using Quaratro.Common.Logs;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Exceptions;
using DeviceIntegrator.Infrastructure;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.LocalDB;
using DeviceIntegrator.Infrastructure.LocalDB.Structure;
using DeviceIntegrator.Infrastructure.SerialPort;
using NLog;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal;

[Dependency]
public class PosnetReceiptPrintingProvider : IPosnetReceiptPrintingProvider
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IPosnetThermalPrinterSettings _posnetThermalPrinterSettings;
    private readonly IPosnetErrorHandlingProvider _posnetErrorHandlingProvider;
    private readonly ICancelReceiptProvider _cancelReceiptProvider;
    /// <summary>
    /// Built in the constructor from the printer settings, and used to verify the control sum of
    /// status replies in GetLastParNum and GetLastReceiptNumberWithCancelled.
    /// </summary>
    private readonly PosnetControlSum _posnetControlSum;
    private readonly IPrintReceiptDbService _printReceiptDbService;
    private readonly IPosnetThermalIdentityProvider _printerIdentityProvider;
    private readonly IPrintingTimeProvider _printingTimeProvider;
    private readonly IStationContextProvider _stationContextProvider;
    /// <summary>
    /// Printer replies are read up to ESC followed by a backslash, and their prefixes are matched
    /// with a leading ESC.
    /// </summary>
    private const char ESC = (char)27;
    /// <summary>
    /// Forces a dot as decimal separator, so amounts are sent as "12.50" whatever the current
    /// culture is.
    /// </summary>
    private static readonly NumberFormatInfo NumberFormat = new()
    {
        NumberDecimalSeparator = "."
    };


    public PosnetReceiptPrintingProvider(IPosnetThermalPrinterSettings posnetThermalPrinterSettings,
        IPosnetErrorHandlingProvider posnetErrorHandlingProvider,
        ICancelReceiptProvider cancelReceiptProvider,
        IPrintReceiptDbService printReceiptDbService,
        IPosnetThermalIdentityProvider printerIdentityProvider,
        IPrintingTimeProvider printingTimeProvider,
        IStationContextProvider stationContextProvider)
    {
        _posnetThermalPrinterSettings = posnetThermalPrinterSettings;
        _posnetErrorHandlingProvider = posnetErrorHandlingProvider;
        _cancelReceiptProvider = cancelReceiptProvider;
        _printReceiptDbService = printReceiptDbService;
        _printerIdentityProvider = printerIdentityProvider;
        _printingTimeProvider = printingTimeProvider;
        _posnetControlSum = new(_posnetThermalPrinterSettings);
        _stationContextProvider = stationContextProvider;
    }

    /// <summary>
    /// Changes the lines in place. Each non-empty name is cut to 35 characters and gets the VAT
    /// rate in brackets appended. For example, a 40-character name with VatRate "A" becomes its
    /// first 35 characters plus " (A)". Null or empty names are added to InvalidPositions as they
    /// are, so the list holds the null or empty values.
    /// </summary>
    private ReceiptValidationDto ValidateReceiptData(string cashier, string tillName, string systemNumber, IList<ThermalReceiptLine> lines)
    {
        ReceiptValidationDto result = new();

        result.IsEmployeeNameValid = cashier is { Length: >= 1 };
        result.IsTillNameValid = tillName is { Length: >= 1 };
        // Unlike cashier and till name, an empty system number passes; it only has to be non-null.
        result.IsSystemNumberValid = systemNumber != null;
        foreach (var line in lines)
        {
            if (string.IsNullOrEmpty(line.Name))
            {
                result.InvalidPositions.Add(line.Name);
            }
            else
            {
                // The renaming happens even when other checks fail, and running this twice on the
                // same lines would append the rate suffix twice.
                line.Name = (line.Name.Length > 35 ? line.Name[..35] : line.Name) + $" ({line.VatRate})";
            }
        }

        return result;
    }

    /// <summary>
    /// Sends the same status query as GetLastParNum but splits the reply on ';' rather than '/',
    /// and does not verify the control sum. It returns true only when the second field, trimmed, is
    /// "1". An unknown reply prefix returns false, while a recognised reply with fewer than two
    /// fields throws.
    /// </summary>
    public bool GetIsFiscalized(ISerialPort serial)
    {
        Logger.Debug("Checking if reciept is fiscalized.");
        // Draining first keeps ReadTo from returning a stale reply left in the buffer.
        ThermalCommandHelper.ReadExisting(serial);
        var textCommand = "23#s";
        var command = ThermalCommandHelper.CreateCommand(textCommand, true);
        serial.Write(command);
        var data = serial.ReadTo($"{ESC}\\");

        if (data.StartsWith($"{ESC}P2#X") || data.StartsWith("0P2#X"))
        {
            string str2 = data;
            char separator = ';';
            StringSplitOptions options = StringSplitOptions.None;
            string[] strArray = str2.Split(separator, options);
            if (strArray.Length < 2)
            {
                Logger.Debug("Failet to check if reciept is fiscalized");
                throw new Exception("Nie można pobrać numeru paragonu!");
            }

            Logger.Debug("IsFiscalized: " + strArray[1].Trim());
            return strArray[1].Trim() == "1";
        }
        Logger.Error("GetIsFiscalized error 2");
        return false;
    }

    /// <summary>
    /// Metoda sprawdza czy dla danej transakcji istnieje uwieży paragon
    /// </summary>
    /// <param name="info"> Informacje o transakcji która ma zostać sprawdzona, musi ten paragon także zwrócić </param>
    /// <param name="serial">Połączenie Com z drukarką</param>
    /// <returns></returns>
    private RepairActionResultDto Repair(ReceiptInfo info, ISerialPort serial)
    {
        Logger.Debug("ReceiptPrintingProvider -> Repair {0}", info?.TransactionId);
        // Used as a callback by ValidateReceipts and ValidateConcreteReceipt. The printer's
        // current receipt number is read first; a failure there propagates to the caller.
        string lastParNumInPrinter = GetLastParNum(serial);
        // Only entries with no second number recorded are examined. An entry that already has
        // ParamNum2 gets an empty result.
        if (string.IsNullOrEmpty(info.ParamNum2))
        {
            // Convert.ToInt32 turns null into 0 and throws FormatException on non-numeric text.
            int p1 = Convert.ToInt32(info.ParamNum1);
            int p2 = Convert.ToInt32(lastParNumInPrinter);

            //Rezultatem wywołania poniżej metody GetPrintTime, nie może być null jeżeli chodzi o znacznik czasu. 
            DateTime currentTime = _printingTimeProvider.GetPrintTime(serial);
            string currentDevice = _printerIdentityProvider.GetDeviceIdentity(serial);


            // For example, ParamNum1 "120" was stored before the payment command. If the printer
            // now reports "121", that receipt was printed, so the payment is confirmed remotely
            // and 121 is returned with the printer's time and identity. A report of 120 or 123
            // leads to the empty result.
            if (p1 + 1 == p2)
            {
                Logger.Debug("ReceiptPrintingProvider -> Repair {0}. Ostatnio wydrukowany paragon na drukarce pasuje do paragonu którego nie udało się wydrukować. Wywołuję potwierdzenie poprzedniej transakcji.", info.TransactionId);
                bool confirmResult = ConfirmPayment(info.TransactionId, lastParNumInPrinter, currentTime, currentDevice, info.GetAdditionalData());
                return new RepairActionResultDto
                {
                    Param2 = lastParNumInPrinter,
                    Confirmed = confirmResult,
                    PrintTime = currentTime,
                    PrinterSerialNumber = currentDevice
                };
            }

            Logger.Debug("ReceiptPrintingProvider -> Repair {0}. Ostatnio wydrukowany paragon na drukarce NIE pasuje do paragonu którego nie udało się wydrukować. ParNum1: {1}, ostatni w drukarce: {2}", 
                info.TransactionId, info.ParamNum1, lastParNumInPrinter);
        
        }

        // The result has Param2 and PrintTime unset, which marks the receipt as not recovered.
        return new RepairActionResultDto(); //jest pusty Param2 oraz PrintTime więc On już wie co ma z tym zrobić
    }

    /// <summary>
    /// Za pomocą webApi Atlasa skupiającego hasze wszystkich stacji
    /// łączy się z SS i wywołuje akcje aby potwierdzić transakcje (tak jakby normalnie się udała)
    /// </summary>
    /// <param name="transactionId"></param>
    /// <param name="receiptNumber"></param>
    /// <param name="printTime"></param>
    /// <param name="printerSerialNumber"></param>
    /// <param name="additionalData"></param>
    /// <returns></returns>
    private bool ConfirmPayment(string transactionId, string receiptNumber, DateTime printTime, string printerSerialNumber, List<KeyValueStruct> additionalData)
    {
        // Posts JSON to Sale/ConfirmPayment under the station's POS web API address. The Club and
        // Endpoint headers come from the station context. The anonymous object's property names
        // become the JSON field names.
        var stationContext = _stationContextProvider.Get();
        using RestClient client = new(stationContext.GetPosWebApiUriOrThrow(),
            configureSerialization: s => s.UseNewtonsoftJson());
        
        RestRequest request = new("Sale/ConfirmPayment", Method.Post)
        {
            RequestFormat = DataFormat.Json
        };
        request.AddHeader("Club", stationContext.ClubNumber);
        request.AddHeader("Endpoint", stationContext.EndpointId.ToString());
        request.AddBody(new { transactionId, receiptNumber, printTime, printerSerialNumber, additionalData });
        // With RestSharp's Execute, transport and HTTP failures show up as an unsuccessful
        // response rather than an exception. Such a failure is logged and false is returned.
        var response = client.Execute(request);
            
        if (!response.IsSuccessful)
        {
            Logger.Error(response.ErrorMessage);
        }

        return response.IsSuccessful;
    }

    /// <summary>
    /// Flow of a print: repair pending entries, create the local record, validate, adjust payment
    /// methods for the printer type, then cancel any open receipt. After that come the header, each
    /// line, an optional NIP line and the closing payment command. Receipt numbers are read before
    /// and after the payment command to prove fiscalization.
    /// </summary>
    public ReceiptResultDto PrintReceipt(ISerialPort serial, PrintReceiptDto printReceiptDto, IPrinterConnectionProvider printerConnectionProvider)
    {
        var generalLogCtx = $"PrintReceipt - {printReceiptDto.TransactionId}";
        // Pending receipts are repaired first. If this same transaction was just confirmed by
        // Repair (Status 1), its stored number is returned so the receipt is not printed twice.
        var receiptInfo = _printReceiptDbService.ValidateReceipts(serial, Repair);
        if (receiptInfo != null && receiptInfo.TransactionId == printReceiptDto.TransactionId && receiptInfo.Status == 1)
        {
            Logger.Debug("When trying to re-print the same receipt, the previous print attempt was repaired. The transaction is already confirmed");
            return new ReceiptResultDto { IsSuccess = true, ReceiptNumber = receiptInfo.ParamNum2 };
        }

        var deviceSerial = _printerIdentityProvider.GetDeviceIdentity(serial);

        // The record is created before validation, so it exists even for rejected data. Later
        // steps write ParamNum1, PrintTime, ParamNum2, ConfirmTime and Status into it.
        var dbLogger = _printReceiptDbService.CreateLogger(new ReceiptLoggerDto
        {
            PrintRequestTime = DateTime.Now,
            DeviceIdentity = deviceSerial,
            TransactionId = printReceiptDto.TransactionId,
            AdditionalData = printReceiptDto.AdditionalData
        });

        var receiptValidation = ValidateReceiptData(printReceiptDto.Cashier, printReceiptDto.TillName, printReceiptDto.SystemNumber, printReceiptDto.Lines);
        if (!receiptValidation.IsValid)
        {
            return new ReceiptResultDto
            {
                IsSuccess = false,
                ValidationResult = receiptValidation
            };
        }

        //jeśli to Elzab i masz jakieś rożne typy płatności niż gotówka / karta to odejmij
        if (_posnetThermalPrinterSettings.IsElzab)
        {
            // Replaces the list with cash, card and one Check entry that totals every other
            // method.
            printReceiptDto.PaymentMethods = ConvertPaymentMethods(printReceiptDto.PaymentMethods);
        }

        // Computed before printing. It is non-zero only when IsInnova is set and Other payments
        // exist. With IsElzab also set, Other entries have already been folded into Check, so this
        // comes out as zero.
        var cashSumForInnova = GetCashSumForInnovaPrinter(printReceiptDto.PaymentMethods, _posnetThermalPrinterSettings.IsInnova);

        string parnum = string.Empty;
        byte[] command;
        try
        {
            Logger.Debug("PrintReceipt ... ");
            //anuluje bieżący czek jeszcze raz... nie wiem czy na pewno to potrzebne 
            ActionRepeater.RepeatOnError(() =>
                {
                    _cancelReceiptProvider.CancelPreviousReceipt(serial);
                }, ex =>
                {
                    printerConnectionProvider.Dispose();
                    serial = printerConnectionProvider.Connect(serial.PortName);
                },
                attemptsToRepeat: 2,
                delayMiliseconds: 0,
                generalLogCtx,
                "cancelReceiptProvider.CancelPreviousReceipt");

            // czyszcze bufor ... moze jakieś śmieci mogły być w buforze z dialogu.... 
            ThermalCommandHelper.ReadExisting(serial);

            Logger.Debug("Receipt header check...");
            // Opens the receipt. The error check is retried through RepeatOnError with its default
            // attempts.
            command = ThermalCommandHelper.CreateCommand("0$h", true);
            serial.Write(command);
            ActionRepeater.RepeatOnError(() => _posnetErrorHandlingProvider.CheckError(serial),
                generalLogCtx, "PosnetErrorHandlingProvider.CheckError");
            Logger.Debug("Receipt header ok");


            // Lines are numbered from 1. sum adds only item.Amount, without any bonus, and becomes
            // the receipt total in the payment command.
            var counter = 1;
            decimal sum = default;
            foreach (var item in printReceiptDto.Lines)
            {
                Logger.Debug("Receipt line check...");
                string commandText;

                if (item.BonusAmount.HasValue)
                {
                    // Example: Quantity 2, Price 10.00, Amount 20.00, BonusAmount 4.00 gives
                    // bonusPricePerQty 2.00. The line then sends price 12.00, amount 24.00 and
                    // 4.00 as the extra field. A Quantity of 0 throws DivideByZeroException, which
                    // the outer catch marks as failed and rethrows.
                    var bonusPricePerQty = item.BonusAmount.Value / item.Quantity;
                    commandText =
                        $"{counter};1;0$l{ThermalCommandHelper.ReplaceSpecialChars(item.Name)}\r{item.Quantity.ToString("F2", NumberFormat)}\r{item.VatRate}/{(item.Price + bonusPricePerQty).ToString("F2", NumberFormat)}/{(item.Amount + item.BonusAmount.Value).ToString("F2", NumberFormat)}/{item.BonusAmount.Value.ToString("F2", NumberFormat)}/";
                }
                else
                {
                    commandText =
                        $"{counter}$l{ThermalCommandHelper.ReplaceSpecialChars(item.Name)}\r{item.Quantity.ToString("F2", NumberFormat)}\r{item.VatRate}/{item.Price.ToString("F2", NumberFormat)}/{item.Amount.ToString("F2", NumberFormat)}/";
                }

                Logger.Debug("Receipt line: " + commandText);
                command = ThermalCommandHelper.CreateCommand(commandText, true);

                serial.Write(command);
                Logger.Debug("Receipt ok");
                ActionRepeater.RepeatOnError(() => _posnetErrorHandlingProvider.CheckError(serial),
                    generalLogCtx, "PosnetErrorHandlingProvider.CheckError");
                counter++;
                sum += item.Amount;
            }

            // The NIP line is sent only for a non-blank NIP when IsEmar is not set, and IsNovitus
            // selects a different command text. With IsEmar the NIP goes into the cashier field of
            // the payment command instead.
            if (!string.IsNullOrWhiteSpace(printReceiptDto.UserCompanyInfo?.Nip) && !_posnetThermalPrinterSettings.IsEmar)
            {
                var nipCommand =
                    (_posnetThermalPrinterSettings.IsNovitus
                        ? "100; 1 $z" + $"{printReceiptDto.UserCompanyInfo.Nip}\r"
                        : "1 $N " + $"{printReceiptDto.UserCompanyInfo.Nip}\r");
                
                Logger.Debug($"NIP {printReceiptDto.UserCompanyInfo.Nip} => " + nipCommand);
                var nipLine = ThermalCommandHelper.CreateCommand(nipCommand, true);

                serial.Write(nipLine, 0, nipLine.Length);
                _posnetErrorHandlingProvider.CheckError(serial);
            }

            // The card flag needs a Card entry with a positive value. paymentMethodCheck is the
            // change. With a Cash entry present it is all payment values minus the line sum, for
            // example Cash 30.00 plus Card 20.00 against a sum of 45.00 gives 5.00. Without cash
            // it is zero.
            bool paymentMethodCard = printReceiptDto.PaymentMethods.Any(x => x.PaymentMethod == ThermalPaymentMethod.Card && x.Value > decimal.Zero);
            decimal paymentMethodCheck = printReceiptDto.PaymentMethods.Any(x => x.PaymentMethod == ThermalPaymentMethod.Cash)
                ? printReceiptDto.PaymentMethods.Sum(s => s.Value) - sum
                : decimal.Zero;

            // drukarka w przypadku zapłaty kartą obsługuje reszte typów płatnośći jako gotówkę
            // my natomiast chcemy aby w petli było sprawdzanie tylko typów innych niż karta i gotówka
            // także cash musi być dodane na sztywno do listy i poźniej usuniete razem z kartami
            var paymentMethodCash = printReceiptDto.PaymentMethods.FirstOrDefault(x => x.PaymentMethod == ThermalPaymentMethod.Cash)
                                    ?? new ThermalPaymentMethodInfo { PaymentMethod = ThermalPaymentMethod.Cash };
            // Cash is left out of this list and sent as its own amount, while the card is
            // signalled only by a flag.
            var otherPayments = printReceiptDto.PaymentMethods.Where(x => x.PaymentMethod != ThermalPaymentMethod.Card && x.PaymentMethod != ThermalPaymentMethod.Cash).ToList();

            // This number, taken just before the payment command, is the baseline that Repair and
            // HandlePrinterError expect to grow by exactly one.
            parnum = ActionRepeater.RepeatOnError(() => GetLastParNum(serial), generalLogCtx, "GetLastParNum");
            dbLogger.Write(x => x.ParamNum1, parnum);

            Logger.Debug("Finish prinitng receipt ...");
            var na = "0;0;0;0;0;0;0;1;";
            // The count of non-card, non-cash payments and the card flag must match the per-payment text and
            // value fields appended below, in the same order.
            string payCommand = na + otherPayments.Count + ";0" + (paymentMethodCard ? ";1" : ";0");
            foreach (var p in otherPayments)
            {
                payCommand += ";" + p.PaymentMethod.GetValue();
            }

            // CashierId is preferred when present, otherwise the cashier name. Validation has
            // already ensured the name is non-empty.
            var cashier = printReceiptDto.CashierId?.ToString() ?? printReceiptDto.Cashier;
            if (_posnetThermalPrinterSettings.IsEmar && !string.IsNullOrWhiteSpace(printReceiptDto.UserCompanyInfo?.Nip))
            {
                var cleanedNip = printReceiptDto.UserCompanyInfo.Nip.Replace("-", string.Empty).Replace(" ", string.Empty).Trim();
                // Example: cashier "12345678" with NIP "123-456-78-90" gives "12345
                // NIP:1234567890". The till name is cut to 8 characters and the system number to
                // 15.
                var cashierWithNip = (cashier.Length > 5 ? cashier[..5] : cashier) + $" NIP:{cleanedNip}";

                payCommand += ";" + "0$y" + ThermalCommandHelper.ReplaceSpecialChars(printReceiptDto.TillName.Length > 8 ? printReceiptDto.TillName[..8] : printReceiptDto.TillName) + "\r" + ThermalCommandHelper.ReplaceSpecialChars(cashierWithNip) + "\r" + ThermalCommandHelper.ReplaceSpecialChars(printReceiptDto.SystemNumber.Length > 15 ? printReceiptDto.SystemNumber[..15] : printReceiptDto.SystemNumber) + "\r";
            
            }
            else
            {
                // Without the NIP variant the cashier field may hold up to 17 characters.
                payCommand += ";" + "0$y" + ThermalCommandHelper.ReplaceSpecialChars(printReceiptDto.TillName.Length > 8 ? printReceiptDto.TillName[..8] : printReceiptDto.TillName) + "\r" + ThermalCommandHelper.ReplaceSpecialChars(cashier.Length > 17 ? cashier[..17] : cashier) + "\r" + ThermalCommandHelper.ReplaceSpecialChars(printReceiptDto.SystemNumber.Length > 15 ? printReceiptDto.SystemNumber[..15] : printReceiptDto.SystemNumber) + "\r";
            }

            // Additional texts follow the header fields in the same order as the payment codes
            // above.
            foreach (var p in otherPayments)
            {
                payCommand += p.AdditionalText + "\r";
            }

            // The amounts are sent in this order: sum, sum, an empty field, cash value, each other
            // payment value, then change. Example: sum 45.00 and Cash 50.00 give
            // "45.00/45.00//50.00/5.00/".
            payCommand = payCommand + sum.ToString("F2", NumberFormat) + "/" + sum.ToString("F2", NumberFormat) + "//" + paymentMethodCash.Value.ToString("F2", NumberFormat) + "/";
            if (otherPayments.Count > 0)
            {
                foreach (var p in otherPayments)
                {
                    payCommand = payCommand + p.Value.ToString("F2", NumberFormat) + "/";
                }
            }

            payCommand = payCommand + paymentMethodCheck.ToString("F2", NumberFormat) + "/";
            command = ThermalCommandHelper.CreateCommand(payCommand, true);
            serial.Write(command);


            // PrintTime is stored right after the write, before the error check. It is reset to
            // null if anything below fails.
            dbLogger.Write(x => x.PrintTime, DateTime.Now);

            Logger.Debug("Check receipt for errors...");
            // End of paper is tolerated here, because the receipt may still have been completed.
            // Other printer errors are rethrown once the retries run out.
            ActionRepeater.RepeatOnError(() =>
                {
                    try
                    {
                        _posnetErrorHandlingProvider.CheckError(serial);
                    }
                    catch (PrinterException e)
                    {
                        //w takim scenariuszu nie rzucaj zadnego blędu a po prostu bierz kontynuuj podbicie paragonu
                        
                        if (e.PrinterStatusDto?.DleStatus != DleStatus.EndOfPaper)
                        {
                            throw;
                        }
                    }
                }, 
                generalLogCtx, "PosnetErrorHandlingProvider");
            
            // An unchanged number means the payment command did not close a receipt. The
            // FiscalizationException is turned into a failed result by the catch below.
            var parNum2 = ActionRepeater.RepeatOnError(() => GetLastParNum(serial), generalLogCtx,
                "GetLastParNum 2");

            if (parNum2 == parnum)
            {
                Logger.Error("Receipt finished: error. Receipt not fiscalized correctly");
                throw new FiscalizationException("Receipt not fiscalized correctly");
            }

            if (_posnetThermalPrinterSettings.IsOnlinePrinter)
            {
                // Online printers report the receipt number as the count of receipts plus
                // cancelled receipts from the day totals, replacing the number just read.
                parNum2 = GetLastReceiptNumberWithCancelled(serial);
            }
            
            dbLogger.Write<string>(x => x.ParamNum2, parNum2);
            Logger.Debug("Receipt finished: ok");

            // The DecreaseCash result is ignored. Because DecreaseCash catches all exceptions, a
            // failed withdrawal does not change the outcome of the print.
            if (_posnetThermalPrinterSettings is { IsInnova: true, InnovaDecreaseCashState: true } && cashSumForInnova > decimal.Zero)
            {
                DecreaseCash(serial, cashSumForInnova, printReceiptDto.TillName, printReceiptDto.Cashier);
            }

            // Status 1 is written last, so the record counts as confirmed only after every step
            // above has succeeded.
            dbLogger.Write(x => x.ConfirmTime, DateTime.Now);
            dbLogger.Write(x => x.Status, (short)1);


            return new ReceiptResultDto
            {
                IsSuccess = true,
                ReceiptNumber = parNum2,
                UserCompanyId = printReceiptDto.UserCompanyInfo?.Id
            };
        }
        catch (Exception ex)
        {
            // The record is first marked failed. HandlePrinterError can still overwrite this with
            // Status 1 when the counter shows the receipt was printed.
            dbLogger.Write(x => x.Status, (short)2);
            dbLogger.Write(x => x.PrintTime, null);
            if (ex is PrinterException printerEx)
            {
                //błąd drukarki nie zawsze oznacza, że paragon nie został wydrukowany - sprawdzamy numer ostatniego paragonu
                var result = HandlePrinterError(dbLogger, generalLogCtx, serial, parnum, printReceiptDto.UserCompanyInfo?.Id);
                if (result == null)
                {
                    result = new ReceiptResultDto
                    {
                        IsSuccess = false,
                        PrinterStatusDto = printerEx.PrinterStatusDto,
                        UserCompanyId = printReceiptDto.UserCompanyInfo?.Id
                    };
                }

                return result;
            }

            if (ex is FiscalizationException fiscalizationException)
            {
                return new ReceiptResultDto
                {
                    IsSuccess = false,
                    PrinterStatusDto = new PrinterStatusDto { ErrorMessage = ex.Message },
                    UserCompanyId = printReceiptDto.UserCompanyInfo?.Id
                };
            }

            // Exceptions that are neither printer nor fiscalization errors leave the record at
            // Status 2 and reach the caller.
            throw;
        }
    }

    /// <summary>
    /// Returns null when the first number was never read, meaning the failure came before the
    /// payment command. It also returns null when the second read is blank or fails, or when the
    /// numbers are not consecutive. Example: parnum "120" and a reading of "121" write ParamNum2
    /// 121, ConfirmTime and Status 1, and return success.
    /// </summary>
    private ReceiptResultDto? HandlePrinterError(PrintReceiptLogger dbLogger, string executionContext, ISerialPort serial, string? parnum, long? userCompanyId)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(parnum))
            {
                return null;
            }
        
            var parNum2 = ActionRepeater.RepeatOnError(() => GetLastParNum(serial), executionContext,
                "GetLastParNum 2");

            if (string.IsNullOrWhiteSpace(parNum2))
            {
                return null;
            }

            int p1 = Convert.ToInt32(parnum);
            int p2 = Convert.ToInt32(parNum2);
            if (p1 + 1 == p2)
            {
                dbLogger.Write(x => x.ParamNum2, parNum2);
                dbLogger.Write(x => x.ConfirmTime, DateTime.Now);
                dbLogger.Write(x => x.Status, (short)1);
                return new ReceiptResultDto { IsSuccess = true, ReceiptNumber = parNum2, UserCompanyId = userCompanyId };
            }

            return null;
        }
        catch (Exception e)
        {
            Logger.Error("Error reading receipt number. Cannot confirm if fiscalized " + e.Message);
            return null;
        }
    }

    /// <summary>
    /// Changes the passed list as well: the first cash and first card entries are moved out of it
    /// and kept. Everything left, including any second cash or card entry, is summed into one Check
    /// entry. Example: Cash 10, Card 20, Voucher 5 and Other 3 become Cash 10, Card 20 and Check 8.
    /// No Check entry is added when nothing is left.
    /// </summary>
    private IList<ThermalPaymentMethodInfo> ConvertPaymentMethods(IList<ThermalPaymentMethodInfo> paymentMethods)
    {
        var convertedPaymentMethods = new List<ThermalPaymentMethodInfo>();

        //tzn. że zostawiamy takie dane...
        var cash = paymentMethods.FirstOrDefault(x => x.PaymentMethod == ThermalPaymentMethod.Cash);
        if (cash != null)
        {
            convertedPaymentMethods.Add(cash);
            paymentMethods.Remove(cash);
        }

        var card = paymentMethods.FirstOrDefault(x => x.PaymentMethod == ThermalPaymentMethod.Card);
        if (card != null)
        {
            convertedPaymentMethods.Add(card);
            paymentMethods.Remove(card);
        }

        if (paymentMethods.Any())
        {
            var check = new ThermalPaymentMethodInfo { PaymentMethod = ThermalPaymentMethod.Check };
            foreach (var pm in paymentMethods)
            {
                Logger.Info($"Konwersja {pm.PaymentMethod} na czek na kwotę {pm.Value}");
                check.Value += pm.Value;
            }

            convertedPaymentMethods.Add(check);
        }

        return convertedPaymentMethods;
    }

    /// <summary>
    /// Success needs the returned entry to have both a receipt number and a print time, which
    /// Repair supplies only when it matched the printer's counter.
    /// </summary>
    public RepairReceiptResponseDto TryRepairReceipt(RepairReceiptRequestDto repairRequestDto, ISerialPort serial)
    {
        var receiptInfo = _printReceiptDbService.ValidateConcreteReceipt(repairRequestDto.TransactionId, serial, Repair);
        return new RepairReceiptResponseDto
        {
            TransactionId = repairRequestDto.TransactionId,
            IsSuccess = receiptInfo != null && !string.IsNullOrWhiteSpace(receiptInfo.ParamNum2) && receiptInfo.PrintTime != null
        };
    }

    /// <summary>
    /// Zmniejszenie stanu kasy drukarki o podaną kwotę (wypłata)
    /// innova wymaga nazwy kasy i kasjera w opisie wypłaty
    /// </summary>
    /// <param name="serial"></param>
    /// <param name="otherCashSum"></param>
    /// <returns></returns>
    private ReportResultDto DecreaseCash(ISerialPort serial, decimal otherCashSum, string tillName, string cashier)
    {
        try
        {
            Logger.Debug("PrintCashWithdraw ... ");
            // The withdrawal is refused, with Amount Invalid, when the cash state can't be read or
            // is lower than the amount. Example: state 100.00 with amount 120.00 sends nothing.
            _posnetErrorHandlingProvider.CheckError(serial);
            _cancelReceiptProvider.CancelPreviousReceipt(serial);

            ThermalCommandHelper.ReadExisting(serial);

            if (!TryGetCashState(serial, out decimal cashState) || cashState < otherCashSum)
            {
                Logger.Error("Nie można wydrukować zmniejszyć stanu kasy drukarki. Wpisana kwota jest mniejsza niż stan kasy ({0}).", cashState);
                return new ReportResultDto
                {
                    ErrorOccurred = true,
                    Validation = new ReportValidationDto
                    {
                        Amount = ValidationResult.Invalid
                    }
                };
            }

            byte[] command = null;

            if (_posnetThermalPrinterSettings.IsInnova)
            {
                // The Innova variant appends the till name and cashier after the amount; both
                // variants format the amount as "0.00" with a dot.
                command = ThermalCommandHelper.CreateCommand($"1#d{otherCashSum.ToString("0.00", new NumberFormatInfo { NumberDecimalSeparator = "." })}/{tillName}\r{cashier}\r", true);
            }
            else
            {
                command = ThermalCommandHelper.CreateCommand($"1#d{otherCashSum.ToString("0.00", new NumberFormatInfo { NumberDecimalSeparator = "." })}/", true);
            }

            serial.Write(command);
            _posnetErrorHandlingProvider.CheckError(serial);

            // A default result means success, with ErrorOccurred left unset.
            var result = new ReportResultDto();
            return result;
        }
        catch (PrinterException psEx)
        {
            return new ReportResultDto
            {
                PrinterStatus = psEx.PrinterStatusDto,
                ErrorOccurred = true,
            };
        }
        catch (Exception e)
        {
            Logger.Error(e, "PrintCashWithdraw error exception");
            return new ReportResultDto
            {
                ErrorOccurred = true,
            };
        }
    }

    /// <summary>
    /// Funkcja otwiera szufladę kasową
    /// </summary>
    public void OpenCashDrawer(ISerialPort serial)
    {
        // Called both before and after the open command. Only end of paper is swallowed; every
        // other printer error stops the method.
        void ThrowIdDrawerError()
        {
            try
            {
                _posnetErrorHandlingProvider.CheckError(serial);
            }
            catch (PrinterException e)
            {
                //ignoruje błąd tylko w przypadku gdy jest to koniec papieru. W tym przypadku takze otwieramy szuflade
                //aby można byłoby zmienić rolkę
                Logger.Error(e, "Cash drawer error");
                if (e.PrinterStatusDto?.DleStatus != DleStatus.EndOfPaper)
                {
                    throw;
                }
            }
        }

        Logger.Debug("OpenCashRegister ... ");
        ThrowIdDrawerError();

        // czyszcze bufor ... moze jakieś śmieci mogły być w buforze z dialogu.... 
        ThermalCommandHelper.ReadExisting(serial);

        Logger.Debug("Sending the open cash command");
        var command = ThermalCommandHelper.CreateCommand("1$d", true);
        serial.Write(command);

        ThrowIdDrawerError();
        Logger.Info("Cash register opened.");
    }

    /// <summary>
    /// Parsing depends on the reply prefix. The legacy P2#X forms take the receipt number from '/'
    /// field 8. "/P2#X" takes it from field 9, which must parse as an integer. ESC P1#X uses field
    /// 5. Any other prefix, or fewer than 9 fields, throws, and callers retry through
    /// RepeatOnError.
    /// </summary>
    private string GetLastParNum(ISerialPort serial)
    {
        /* Plik z którego korzystamy w procesie wyciągania paru num z drukarki 
         * posnet_thermal_api_programista_v2_0.chm 
         * sa 1 i 2 wersja prostokąta TH-95 i Omida
         */
        Logger.Debug("Getting last par num...");
        string data = string.Empty;
        // czyszcze bufor ... moze jakieś śmieci mogły być w buforze z dialogu.... 
        ThermalCommandHelper.ReadExisting(serial);

        var textCommand = "23#s"; //Stan fiskalny bieżącej transakcji
        var command = ThermalCommandHelper.CreateCommand(textCommand, true);
        serial.Write(command);

        data = serial.ReadTo(ESC + @"\");
        Logger.Info("Response from printer [th_scinfo] command: " + data);
        // Only the first frame is checked against the control sum. A frame fetched after a P0#Z
        // reply is not verified.
        if (!_posnetControlSum.CheckControlSum(data))
        {
            Logger.Debug("Invalid checksum");
            throw new Exception("Cannot fetch receipt number, invalid checksum.");
        }

        if (data.StartsWith(ESC + "P0#Z"))
        {
            data = serial.ReadTo(ESC + @"\");
        }

        if (data.StartsWith(ESC + "P2#X") || data.StartsWith("0P2#X") || data.StartsWith("/P2#X"))
        {
            //Zwraca "Status stanu fiskalnego bieżącej transakcji"

            string[] tokens = data.Split('/');

            if (tokens.Length < 9)
            {
                Logger.Error("GetLastParNum error 1 (invalid response '{0}')", data);
                throw new Exception("Cannot fetch receipt number, invalid response");
            }

            Logger.Debug("GetLastParNum details: {0}", string.Join("; ", tokens));

            if (data.StartsWith("/P2#X"))
            {
                //Nowa wersja drukarki. Numer paragonu zwracany jest w ostatnim polu posnet_thermal_api_programista_v2_0
                string receiptNumber = tokens.Length > 9 ? tokens[9].Trim() : string.Empty;
                if (int.TryParse(receiptNumber, out _))
                {
                    Logger.Debug("GetLastParNum /P2#X: {0}", receiptNumber);
                    return receiptNumber;
                }
                Logger.Error("GetLastParNum error 3 (invalid response '{0}')", data);
                throw new Exception("Cannot fetch receipt number, invalid response");
            }

            Logger.Debug("GetLastParNum P2#X: " + tokens[8].Trim());
            return tokens[8].Trim();
        }

        if (data.StartsWith(ESC + "P1#X"))
        {
            string[] tokens = data.Split('/');
            if (tokens.Length < 9)
            {
                Logger.Error("GetLastParNum error 1 (invalid response '{0}')", data);
                throw new Exception("Cannot fetch receipt number, invalid response");
            }
            Logger.Debug("GetLastParNum P1#X: {0}, details {1}", tokens[5].Trim(), string.Join("; ", tokens));
            return tokens[5].Trim();
        }

        Logger.Error("GetLastParNum error 2 (unable to fetch the receipt number)");
        throw new Exception("Cannot fetch receipt number, invalid response");
    }

    /// <summary>
    /// Takes the part before the first '/', splits it on ';', and adds fields 6 and 7, for example
    /// "140" and "3" give "143". A short or non-numeric reply throws from indexing or int.Parse.
    /// </summary>
    private string GetLastReceiptNumberWithCancelled(ISerialPort serial)
    {
        Logger.Debug("Executing [th_stot] command to retrieve receipt numbers");
        // czyszcze bufor ... moze jakieś śmieci mogły być w buforze z dialogu.... 
        ThermalCommandHelper.ReadExisting(serial);
        
        var textCommand = "28#s"; //Lista sum bieżącego dnia w podstawowych stawkach
        var command = ThermalCommandHelper.CreateCommand(textCommand, true);
        serial.Write(command);
        
        string data = serial.ReadTo(ESC + @"\");
        Logger.Info("Response from printer [th_stot] command: " + data);

        if (!_posnetControlSum.CheckControlSum(data))
        {
            throw new Exception("Cannot retrieve receipt numbers, invalid checksum");
        }
        
        
        string[] tokens = data.Split('/')[0].Split(';');
        int receiptsCount = int.Parse(tokens[6]);
        int cancelledReceiptsCount = int.Parse(tokens[7]);
        
        return (receiptsCount + cancelledReceiptsCount).ToString();
    }

    /// <summary>
    /// Sums only Other payments, and only when isInnova is true; otherwise the result is 0.
    /// </summary>
    private static decimal GetCashSumForInnovaPrinter(IEnumerable<ThermalPaymentMethodInfo> paymentMethods, bool isInnova)
    {
        decimal cashSum = default;

        if (isInnova)
        {
            cashSum += paymentMethods.Where(epm => epm.PaymentMethod == ThermalPaymentMethod.Other).Sum(epm => epm.Value);
        }

        return cashSum;
    }

    /// <summary>
    /// The cash state is the second-to-last '/' field, parsed with invariant culture. For example,
    /// fields a, b, 1234.50 and c give 1234.50, and at least three fields are needed. A reply not
    /// starting with ESC P, a parse failure or any exception yields false with a state of 0.
    /// </summary>
    private static bool TryGetCashState(ISerialPort serial, out decimal cashState)
    {
        try
        {
            Logger.Debug("Getting cash state.");
            ThermalCommandHelper.ReadExisting(serial);

            string textCommand = "23#s";
            byte[] command = ThermalCommandHelper.CreateCommand(textCommand, true);
            serial.Write(command);

            string data = serial.ReadTo(ESC + @"\");
            if (data.StartsWith(ESC + "P0#Z"))
            {
                data = serial.ReadTo(ESC + @"\");
            }

            if (!data.StartsWith(ESC + "P"))
            {
                Logger.Error("Failed to get cash state. Invalid response '{0}'", data);
                cashState = default;
                return false;
            }

            var badsplit = data.Split('/');
            Logger.Debug("Get cash state command response: {0}", badsplit.Dump());

            string badSplitNumber = badsplit.Length > 2 ? badsplit[^2].Trim() : string.Empty;
            if (!decimal.TryParse(badSplitNumber, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal parsedCashState))
            {
                Logger.Error("Failed to parse cash state: {0}", badSplitNumber);
                cashState = default;
                return false;
            }

            Logger.Debug("Returning cash state: {0}", parsedCashState);

            cashState = parsedCashState;
            return true;
        }
        catch (Exception e)
        {
            Logger.Error(e, "Exception occured when getting cash state");
            cashState = default;
            return false;
        }
    }
}
