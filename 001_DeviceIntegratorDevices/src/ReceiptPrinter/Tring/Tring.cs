/*
 * Drives a Tring fiscal printer as an IReceiptPrinter through the TringFiskalniPrinter driver,
 * which it reaches at localhost port 8085. A receipt is built by copying each line into a Racun
 * item and adding the summed payment kinds, then it is printed with one StampatiFiskalniRacun
 * call. Cash in, cash out and reports each map to a single driver call. Every driver answer is a
 * KasaOdgovor whose Odgovori entries LogResult writes to the log before they are read for status,
 * receipt number, device identity or clock. Report results then query the device for its clock
 * and, until one is found, its identity, so each report makes extra driver calls after the main
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceIntegrator.Infrastructure.Configuration.Attributes;
using DeviceIntegrator.Devices.ReceiptPrinter.Dto;
using DeviceIntegrator.Infrastructure.Configuration;
using DeviceIntegrator.Infrastructure.Devices;
using DeviceIntegrator.Infrastructure.Wrappers;
using NLog;
using DeviceIntegrator.Infrastructure.Extension;
using DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto;
using Tring.Fiscal.Driver;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Tring
{
    /// <summary>
    /// Registers the class as a receipt printer device named Tring, configured with
    /// IReceiptPrinterSettings.
    /// </summary>
    [DeviceAttribute(Quaratro.Common.Devices.DeviceKind.ReceiptPrinter, "Tring", "Tring", typeof(IReceiptPrinterSettings))]
    public class Tring : IReceiptPrinter
    {
        /// <summary>
        /// Driver object created once in the constructor; every device call in the class goes
        /// through it.
        /// </summary>
        private readonly TringFiskalniPrinter _printer;
        private readonly ITime _time;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        

        /// <summary>
        /// Set from the driver's answer in Initialize and reset to false by Dispose.
        /// </summary>
        private bool _initialized;

        /// <summary>
        /// Cached identity from the IBFM answer entry; it stays null until the device returns that
        /// entry, so GetDeviceIdentity queries the device again on each call until then.
        /// </summary>
        private string _deviceIdentity;

        public Tring(ITime time)
        {
            _time = time;
            Logger.Info("Tring konstruktor");
            try
            {
                // If this throws, the error and any inner message are only logged and _printer
                // stays null; later calls that use it throw, which Initialize turns into false and
                // PrintReceipt into a failed result.
                _printer = new TringFiskalniPrinter("localhost", 8085);
            }
            catch(Exception ex)
            {
                Logger.Info("Tring konstruktor błąd");
                Logger.Error(ex, ex.Message);
                Logger.Error(ex.Message);
                if(ex.InnerException != null)
                {
                    Logger.Error(ex.InnerException.Message);
                }
            }
        }

        public bool CanPrintCopy => false;

        public bool Initialize()
        {
            try
            {

                Logger.Info("Tring inicjalizacja");
                // The driver's boolean answer is both stored and returned; an exception, including
                // one from a null driver, gives false and leaves _initialized unchanged.
                _initialized = _printer.Inicijalizacija("localhost", 8085, 0, "0");
                Logger.Info($"Tring inicjalizacja: {_initialized}");
                return _initialized;
            } catch(Exception ex)
            {
                Logger.Error(ex, ex.Message);
                return false;
            }
        }

        public void Dispose()
        {
            // Only logs and clears the flag; the driver object is not released here.
            Logger.Info("Close connection");
            _initialized = false;
        }

        public bool OpenCashDrawer()
        {
            // Reports success without any device call.
            return true;
        }

        public ReportResultDto PrintCashDeposit(ReportDto report)
        {
            // The decimal amount is converted to double for the driver and is always booked as
            // cash.
            var result = _printer.UnosNovca(VrstePlacanja.Gotovina, Convert.ToDouble(report.Amount));
            LogResult("PrintCashDeposit", result);
            // PrinterStatus is filled from the first answer entry whenever one exists, even when
            // VrstaOdgovora is not Greska. A Vrijednost that is not integer text gives ErrorCode 0.
            var error = result.Odgovori.FirstOrDefault();

            return new ReportResultDto
            {
                PrintTime = GetPrintTime(),
                DeviceIdentity = GetDeviceIdentity(),
                ErrorOccurred = result.VrstaOdgovora == VrsteOdgovora.Greska,
                PrinterStatus = error == null ? null : new PrinterStatusDto
                {
                    ErrorCode = int.TryParse(error.Vrijednost?.ToString(), out var depositCode) ? depositCode : 0,
                    ErrorMessage = error.Naziv
                },
                OtherOperationInProgress = false
            };
        }

        public ReportResultDto PrintCashWithdraw(ReportDto report)
        {
            // Same result mapping as PrintCashDeposit, but books a cash payout through
            // PovratNovca.
            var result = _printer.PovratNovca(VrstePlacanja.Gotovina, Convert.ToDouble(report.Amount));
            LogResult("PrintCashWithdraw", result);
            var error = result.Odgovori.FirstOrDefault();

            return new ReportResultDto
            {
                PrintTime = GetPrintTime(),
                DeviceIdentity = GetDeviceIdentity(),
                ErrorOccurred = result.VrstaOdgovora == VrsteOdgovora.Greska,
                PrinterStatus = error == null ? null : new PrinterStatusDto
                {
                    ErrorCode = int.TryParse(error.Vrijednost?.ToString(), out var withdrawCode) ? withdrawCode : 0,
                    ErrorMessage = error.Naziv
                },
                OtherOperationInProgress = false
            };
        }

        public ReceiptResultDto PrintReceipt(PrintReceiptDto printReceipt)
        {
            try
            {
                // Each receipt line becomes one item whose code and name are both the line's Name,
                // with no discount.
                var racun = new Racun();
                foreach (var line in printReceipt.Lines)
                    {
                        var item = new RacunStavka();
                        var k = new Artikal();
                        k.Sifra = line.Name;
                        k.Naziv = line.Name;
                        // Only the first character of VatRate is used; an empty VatRate or an
                        // unknown letter throws, which the catch below turns into a failed result
                        // carrying the exception message.
                        k.Stopa = GetVatRate(line.VatRate[0]);
                        k.Cijena = Convert.ToDouble(line.Price);
                        
                        item.artikal = k;
                        item.Kolicina = Convert.ToDouble(line.Quantity);
                        item.Rabat = 0;
                        racun.DodajStavkuRacuna(item);
                    }
                ;
                // All entries of each kind are summed. A missing kind sums to zero, which the
                // Value > 0 checks below skip. For example, Cash 10 and Card 5 add two payment
                // types and no check or other payment.
                var cash = new ThermalPaymentMethodInfo { PaymentMethod = ThermalPaymentMethod.Cash, Value = printReceipt.PaymentMethods.Where(x => x.PaymentMethod == ThermalPaymentMethod.Cash).Sum(x => x.Value) };
                var card = new ThermalPaymentMethodInfo { PaymentMethod = ThermalPaymentMethod.Card, Value = printReceipt.PaymentMethods.Where(x => x.PaymentMethod == ThermalPaymentMethod.Card).Sum(x => x.Value) };
                var check = new ThermalPaymentMethodInfo { PaymentMethod = ThermalPaymentMethod.Check, Value = printReceipt.PaymentMethods.Where(x => x.PaymentMethod == ThermalPaymentMethod.Check).Sum(x => x.Value) };
                // Every kind other than Cash, Card and Check goes to Ostalo, and all such
                // entries are summed.
                var other = new ThermalPaymentMethodInfo { PaymentMethod = ThermalPaymentMethod.Other, Value = printReceipt.PaymentMethods.Where(x => x.PaymentMethod != ThermalPaymentMethod.Cash && x.PaymentMethod != ThermalPaymentMethod.Card && x.PaymentMethod != ThermalPaymentMethod.Check).Sum(x => x.Value) };

                // The > 0 checks also drop kinds whose sum is negative, so only positive totals
                // reach the driver.
                if (cash.Value > 0)
                {
                    racun.DodajVrstuPlacanja(VrstePlacanja.Gotovina, Convert.ToDouble(cash.Value));
                }

                if (card.Value > 0)
                {
                    racun.DodajVrstuPlacanja(VrstePlacanja.Kartica, Convert.ToDouble(card.Value));
                }

                if (check.Value > 0)
                {
                    racun.DodajVrstuPlacanja(VrstePlacanja.Cek, Convert.ToDouble(check.Value));
                }

                if (other.Value > 0)
                {
                    racun.DodajVrstuPlacanja(VrstePlacanja.Ostalo, Convert.ToDouble(other.Value));
                }

                var result = _printer.StampatiFiskalniRacun(racun);
                LogResult("PrintReceipt", result);

                // Only this answer kind counts as success; any other kind, Greska or not, takes
                // the failure branch.
                if (result.VrstaOdgovora == VrsteOdgovora.ISPRAVAN_FISKALNI_RACUN)
                {
                    // ReceiptNumber comes from the BrojFiskalnogRacuna entry and is null when the
                    // device returns none.
                    var error = result.Odgovori.FirstOrDefault(x => x.Naziv == "BrojFiskalnogRacuna");
                    Logger.Info("Receipt has been printed");
                    return new ReceiptResultDto
                    {
                        ReceiptNumber = error?.Vrijednost.ToString(),
                        IsSuccess = true,
                        PrintTime = GetPrintTime(),
                        TransactionId = printReceipt.TransactionId,
                        DeviceIdentity = GetDeviceIdentity()
                    };
                }
                else
                {
                    // Here Vrijednost must be integer text; otherwise int.Parse throws and the
                    // catch returns a failure with the parse message instead of the device's
                    // entry.
                    var error = result.Odgovori.FirstOrDefault();
                    Logger.Info("Error on receipt print: " + (error?.Naziv ?? "unknown error"));
                    return new ReceiptResultDto
                    {
                        IsSuccess = false,
                        TransactionId = printReceipt.TransactionId,
                        PrinterStatusDto = error == null ? null : new PrinterStatusDto
                        {
                            ErrorCode = int.Parse(error.Vrijednost.ToString()!),
                            ErrorMessage = error.Naziv
                        }
                    };
                }
            }
            catch(Exception ex)
                {
                    // Failures caught here carry only the exception message, without
                    // TransactionId, print time or device identity.
                    return new ReceiptResultDto
                    { 
                        IsSuccess = false,
                        PrinterStatusDto = new PrinterStatusDto
                        {
                            ErrorMessage = ex.Message,
                        }
                    };

                }
        
        }

        /// <summary>
        /// Get TRING VAT rate from DB value.
        /// </summary>
        /// <remarks>
        /// Please check VatRate table in Postgre.
        /// </remarks>
        private VrstePoreskihStopa GetVatRate(char lineVatRate)
        {
            // Maps a VAT letter one to one onto the driver's rate of the same name; for example
            // 'E' gives VrstePoreskihStopa.E.
            return lineVatRate switch
            {
                'A' => VrstePoreskihStopa.A,
                'E' => VrstePoreskihStopa.E,
                'J' => VrstePoreskihStopa.J,
                'K' => VrstePoreskihStopa.K,
                'M' => VrstePoreskihStopa.M,
                _ => throw new ArgumentException("Invalid var rate! Please check VatRate table in PG db."),
            };
        }

        public RepairReceiptResponseDto TryRepairReceipt(RepairReceiptRequestDto dto)
        {
            // Echoes the TransactionId without contacting the device.
            return new RepairReceiptResponseDto
            {
                TransactionId = dto.TransactionId
            };
        }

        public ReportResultDto PrintCashState(ReportDto report)
        {
            // Prints the driver's state report, with status mapped as in PrintCashDeposit.
            var result = _printer.StampatiPresjekStanja();
            LogResult("PrintCashState", result);
            var error = result.Odgovori.FirstOrDefault();

            return new ReportResultDto
            {
                PrintTime = GetPrintTime(),
                DeviceIdentity = GetDeviceIdentity(),
                ErrorOccurred = result.VrstaOdgovora == VrsteOdgovora.Greska,
                PrinterStatus = error == null ? null : new PrinterStatusDto
                {
                    ErrorCode = int.TryParse(error.Vrijednost?.ToString(), out var stateCode) ? stateCode : 0,
                    ErrorMessage = error.Naziv
                },
                OtherOperationInProgress = false
            };
        }

        private void LogResult(string operation, KasaOdgovor result)
        {
            // A null Odgovori is skipped without logging; otherwise every entry is written as name
            // and value at Info level.
            if(result.Odgovori != null)
            {
                Logger.Info("Result for: " + operation);

                foreach(var item in result.Odgovori)
                {
                    Logger.Info($"{item.Naziv}: {item.Vrijednost}");
                }
            }

        }

        public ReportResultDto PrintDayReport(ReportDto report)
        {
            // Prints the daily report with the same result mapping as PrintCashDeposit.
            var result = _printer.StampatiDnevniIzvjestaj();
            LogResult("PrintDayReport", result);
            var error = result.Odgovori.FirstOrDefault();

            return new ReportResultDto
            {
                PrintTime = GetPrintTime(),
                DeviceIdentity = GetDeviceIdentity(),
                ErrorOccurred = result.VrstaOdgovora == VrsteOdgovora.Greska,
                PrinterStatus = error == null ? null : new PrinterStatusDto
                {
                    ErrorCode = int.TryParse(error.Vrijednost?.ToString(), out var dayCode) ? dayCode : 0,
                    ErrorMessage = error.Naziv
                },
                OtherOperationInProgress = false
            };
        }

        public ReportResultDto PrintShiftReport(ReportDto report)
        {
            // There is no separate shift command; the shift report prints the state report.
            return PrintCashState(report);
        }

        public ReportResultDto PrintUserConfirmation(ReportDto report)
        {
            // Prints the extra lines followed by the user number; the returned result never sets
            // ErrorOccurred or PrinterStatus, since PrintString reports nothing back.
            PrintString(report.AdditionalLines.ToArray(), report.UserNumber);
            return new ReportResultDto
            {
                PrintTime = GetPrintTime(),
                DeviceIdentity = GetDeviceIdentity()
            };
        }

        public void PrintString(string[] lines, string barcode)
        {
            // Each piece of at most 18 characters goes to the driver as its own non-fiscal print
            // call. For example, a 40-character line prints as pieces of 18, 18 and 4, and an
            // empty line prints nothing.
            var charactersPerLine = 18;
            foreach (var item in lines)
            {
                var splittedStrings = item.SplitOnLength(charactersPerLine);
                foreach(var itemStr in splittedStrings)
                {
                _printer.StampatiNefiskalniDokument(itemStr);
                }
            }

            // The user number is prefixed with a newline and a label, then split the same way.
            var barcodeSplit = ("\nUserNumber: " + barcode).SplitOnLength(charactersPerLine);
             foreach(var  str in barcodeSplit) {
                _printer.StampatiNefiskalniDokument(str);
            }
        }

        public bool GetIsFiscalized()
        {
            // Reports fiscalized without asking the device.
            return true;
        }

        public string GetDeviceIdentity()
        {
            if (string.IsNullOrWhiteSpace(_deviceIdentity))
            {
                var result = _printer.OsnovneInformacije();
                LogResult("GetDeviceIdentity", result);
                // Takes the value of the first IBFM entry; other entries are ignored.
                var res = result.Odgovori.Where(x => x.Naziv == "IBFM").Select(x => x.Vrijednost).FirstOrDefault();

                if(res != null)
                {
                    _deviceIdentity = res.ToString();
                }
            }

            // When the device gave no IBFM entry, this fixed value is returned and nothing is
            // cached.
            return _deviceIdentity ?? "123456";
        }

        public string CreateErrorCodeFromReceiptResult(ReceiptResultDto result)
        {
            // Always returns an empty string, whatever the result.
            return "";
        }

        /// <summary>
        /// Read date and time from device, fallback to system clock.
        /// </summary>
        private DateTime GetPrintTime()
        {
            try
            {
                var result = _printer.CitajDatumVrijeme();
                var dateResult = result.Odgovori.FirstOrDefault(x => x.Naziv == "Datum");
                var timeResult = result.Odgovori.FirstOrDefault(x => x.Naziv == "Vrijeme");

                // Value will be in form dd.MM.yyyy and hh:mm:ss
                if (dateResult != null && timeResult != null)
                {
                    // Date parts are indexed as day, month and year, and time parts as hour and
                    // minute. Seconds are set to 0, so a Vrijeme of 14:05:33 yields 14:05:00.
                    // Missing entries fall back to the injected clock, and any parse or index
                    // error is logged and does the same.
                    var date = dateResult.Vrijednost.ToString()!.Split(".");
                    var time = timeResult.Vrijednost.ToString()!.Split(":");
                    return new DateTime(int.Parse(date[2]), int.Parse(date[1]), int.Parse(date[0]), int.Parse(time[0]), int.Parse(time[1]), 0).ToUnspecified();
                }
                else
                {
                    return _time.Now().ToUnspecified();
                }            
            }
            catch (Exception ex)
            {
                Logger.Error(ex, ex.Message);
                return _time.Now().ToUnspecified();
            }
        }
    }

    /// <summary>
    /// Class that extends string with splitting on desired length
    /// </summary>
    internal static class StringExtensions
    {
        /// <summary>
        /// Splits string on desired length
        /// </summary>
        public static IEnumerable<string> SplitOnLength(
        this string input,
        int length)
        {
            // Walks the string in steps of length, and the last piece is whatever remains. A
            // 20-character input with length 18 gives pieces of 18 and 2, an input of exactly 18
            // characters gives one piece, and an empty input yields nothing.
            var index = 0;
            while (index < input.Length)
            {
                if ((index + length) < input.Length)
                {
                    yield return input.Substring(index, length);
                }
                else 
                { 
                    yield return input.Substring(index);
                }
                index+= length; 
            }
        }
    }

}
