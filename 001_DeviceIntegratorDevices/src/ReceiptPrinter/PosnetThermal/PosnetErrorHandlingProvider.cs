/*
 * Finds out whether a Posnet thermal printer is ready by querying its status over a serial port
 * and throwing a PrinterException that describes the first problem found. CheckError asks for the
 * DLE status byte first and stops there if it is not Ok. Otherwise it asks for the ENQ status
 * byte. If that also shows an error, it sends an error-query command and parses the numeric code
 * from the reply. All serial I/O goes through ThermalCommandHelper. CheckError returns normally
 * only when both status bytes map to Ok.
 */
using DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto;
using DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Exceptions;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.SerialPort;
using System;
using System.Globalization;
using NLog;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal
{
    [Dependency]
    public class PosnetErrorHandlingProvider: IPosnetErrorHandlingProvider
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The order matters here, because a DLE failure throws before any ENQ query, so in that
        /// case the DTO carries only DleStatus and leaves EnqStatus and ErrorCode at their
        /// defaults.
        /// </summary>
        public void CheckError(ISerialPort serial)
        {
            var dleStatus = GetDleStatus(serial);
            if (dleStatus != DleStatus.Ok)
            {
                throw new PrinterException()
                {
                    PrinterStatusDto = new PrinterStatusDto()
                    {
                        DleStatus = dleStatus
                    }
                };
            }

            var enqStatus = GetEnqStatus(serial);
            if (enqStatus == EnqStatus.Ok)
                return;

            // The error code is looked up only once ENQ has reported an error, and it is -1 when
            // no code could be parsed from the reply.
            var enqErrorCode = GetEnqErrorCodeOrDefault(serial);

            throw new PrinterException()
            {
                PrinterStatusDto = new PrinterStatusDto()
                {
                    DleStatus = dleStatus,
                    EnqStatus = enqStatus,
                    ErrorCode = enqErrorCode
                }
            };
        }

        /// <summary>
        /// The bits are tested in a fixed priority, and the first match wins: 0x06 gives EndOfPaper
        /// even though bit 4 is set, 0x05 gives DriverError, 0x04 gives Ok, and 0x00 gives
        /// PrinterInOfflineMode.
        /// </summary>
        private static DleStatus GetDleStatus(ISerialPort serialPort)
        {
            ThermalCommandHelper.ReadExisting(serialPort);
            var dleStatus = ThermalCommandHelper.GetStatusDle(serialPort);
            if ((dleStatus & 2) > 0)
            {
                Logger.Error("Dle error: \"Brak Papieru\" lub rozładowana bateria akumulatorów");
                return DleStatus.EndOfPaper;
            }

            // This test is inverted compared with the other two, because a cleared value-4 bit is
            // what counts as the offline condition.
            if ((dleStatus & 4) == 0)
            {
                Logger.Error("Dle error: Drukarka jest w trybie Offline");
                return DleStatus.PrinterInOfflineMode;
            }

            if ((dleStatus & 1) > 0)
            {
                Logger.Error("Dle error: Błąd mechanizmu/sterownika");
                return DleStatus.DriverError;
            }

            Logger.Debug("Dle status: {0} (OK)", dleStatus);
            return DleStatus.Ok;
        }

        /// <summary>
        /// This method does not throw for a missing or unparsable code, because TryGetErrorCode
        /// catches every failure, so callers get -1 instead.
        /// </summary>
        private static int GetEnqErrorCodeOrDefault(ISerialPort serial)
        {
            Logger.Error("Getting Enq error code");
            if (!TryGetErrorCode(serial, out var errorCode))
            {
                Logger.Error("Failed to obtain the Enq error code");
                return -1;
            }

            // The translated text is used only for the log line, and the numeric code is what goes
            // into the exception.
            var errorDescription = TranslateErrorCode(errorCode);
            Logger.Error("The Enq error is {0} ({1})", (object) errorCode, (object) errorDescription);
            return errorCode;
        }

        /// <summary>
        /// Only the value-4 bit is examined, and every other bit is ignored, so 0x0C is Ok and 0x08
        /// is Error.
        /// </summary>
        private static EnqStatus GetEnqStatus(ISerialPort serial)
        {
            var enqStatus = ThermalCommandHelper.GetStatusEnq(serial);
            if ((enqStatus & 4) == 0)
            {
                return EnqStatus.Error;
            }

            return EnqStatus.Ok;
        }

        /// <summary>
        /// This method sends "#n" without a checksum and reads up to the ESC-backslash terminator,
        /// which ReadTo strips from the result. A reply with any other prefix yields false with
        /// code 0, and so does any exception, including timeouts and parse failures.
        /// </summary>
        private static bool TryGetErrorCode(ISerialPort serial, out int errorCode)
        {
            try
            {
                var bytes = ThermalCommandHelper.CreateCommand("#n", false);
                serial.Write(bytes, 0, bytes.Length);
                var err = serial.ReadTo("\u001B\\");
                if (err.StartsWith("\u001BP1#E"))
                {
                    var str = err.Substring(5);
                    errorCode = ConvertToInt32(str.Trim());
                    return true;
                }

                errorCode = 0;
                return false;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to get error code");
                errorCode = 0;
                return false;
            }
        }

        /// <summary>
        /// The value is parsed with the invariant culture, so a non-numeric string such as "2A"
        /// throws FormatException. The exception is logged and rethrown for TryGetErrorCode to turn
        /// into false.
        /// </summary>
        private static int ConvertToInt32(string value)
        {
            try
            {
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to convert value '{0}' to int", (object) value);
                throw;
            }
        }

        /// <summary>
        /// Maps the printer's numeric error codes to the Polish descriptions that are written to
        /// the log. Any code without a case, such as 14, 15 or 24, falls through to the generic
        /// default text.
        /// </summary>
        private static string TranslateErrorCode(int errorCode)
        {
            switch (errorCode)
            {
                case 1:
                    return "Nie zainicjalizowany zegar RTC";
                case 2:
                    return "Błąd bajtu kontrolnego";
                case 3:
                    return "Zła ilość parametrów";
                case 4:
                    return "Błąd danych";
                case 5:
                    return "Błąd wykonania (zapisu) do zegara RTC lub błąd odczytu zegara RTC";
                case 6:
                    return "Błąd odczytu totalizerów, błąd operacji z pamięcią fiskalną";
                case 7:
                    return "Data wcześniejsza od daty ostatniego zapisu w pamięci fiskalnej (wykonanie raportu dobowego lub programowanie stawek PTU niemożliwe !)";
                case 8:
                    return "Błąd operacji: niezerowe totalizery !";
                case 9:
                    return "Błąd operacji I/O (np. nie usunięta zwora serwisowa)";
                case 10:
                    return "Błąd operacji I/O (nie przesłana baza towarowa z aplikacji)";
                case 11:
                    return "Błąd programowania stawek PTU (zła liczba stawek, lub niepoprawne wartości stawek).";
                case 12:
                    return "Błędny nagłówek, zbyt długi lub pusty (zawiera np. same spacje).\nBrak nagłówka przy programowaniu stawek PTU";
                case 13:
                    return "Próba fiskalizacji urządzenia w trybie fiskalnym";
                case 16:
                    return "Błędna nazwa (pusta lub za długa)";
                case 17:
                    return "Błędne oznaczenie ilości (puste lub za długie)";
                case 18:
                    return "Błędne oznaczenie stawki PTU (lub brak), próba sprzedaży w stawce nieaktywnej lub próba sprzedaży towaru zablokowanego";
                case 19:
                    return
                        "Błąd wartości CENA (syntaktyka, zakres, brak lub zakończenie transakcji z rabatem/ narzutem przekraczającym sprzedaż minimalną/ maksymalną)";
                case 20:
                    return
                        "Błąd wartości BRUTTO lub RABAT (syntaktyka, zakres lub brak)\nBłąd niespełnienia warunku ilość x cena = brutto\nPrzy rabacie kwotowym uwzględnienie rabatu nie może prowadzić do ujemnego wyniku, niespełnienie powyższego daje błąd #20";
                case 21:
                    return "Sekwencja odebrana przez drukarkę przy wyłączonym trybie transakcji";
                case 22:
                    return
                        "Błąd operacji STORNO (np. próba wykonania jej w trybie 'blokowym' OFFLINE lub w wyniku wykonania tej operacji suma w danej grupie podatkowej wychodzi ujemna) lub błąd operacji z rabatem np. wartość towaru po uwzględnieniu rabatu wychodzi ujemna. Występuje również przy storno opakowania.";
                case 23:
                    return "zakończenie transakcji bez sprzedaży";
                case 25:
                    return "Błędny kod terminala/ kasjera (zła długość lub format) lub błędna treść dodatkowych linii";
                case 26:
                    return
                        "Błąd kwoty 'WPŁATA' (syntaktyka; jeżeli różnica WPŁATA-TOTAL <0 to napisy 'gotówka', 'reszta' nie będą drukowane !), 'PRZYJĘCIE' przesłana w LBTRXEND nie jest zgodna z sumą wartości otrzymanych w sekwencjach LBDSPDEP\nBłąd pola kwota_PLN w obsłudze form płatności";
                case 27:
                    return "Błędna suma całkowita TOTAL lub błędna kwota RABAT";
                case 28:
                    return "Przepełnienie totalizera (max. 99 999 999,99 dla jednej grupy podatkowej)";
                case 29:
                    return
                        "Żądanie zakończenia (pozytywnego !) trybu transakcji, w momencie kiedy nie został on jeszcze włączony";
                case 30:
                    return "Błąd kwoty WPŁATA (syntaktyka)";
                case 31:
                    return "Nadmiar dodawania (przekroczenie zakresu gotówki w kasie)";
                case 32:
                    return "Wartość po odjęciu staje się ujemna (przyjmuje się wówczas stan zerowy kasy !)";
                case 33:
                    return "Błąd napisu <zmiana> lub <kasjer> lub <numer> lub <kaucja> (np. za długi lub zawierający błędne znaki)";
                case 34:
                    return "Błąd jednej z kwot lub pozostałych napisów";
                case 35:
                    return "Zerowy stan totalizerów";
                case 36:
                    return "Już istnieje zapis o tej dacie";
                case 37:
                    return "Operacja przerwana z klawiatury (przed rozpoczęciem drukowania)";
                case 38:
                    return "Błąd nazwy";
                case 39:
                    return "Błąd oznaczenia PTU";
                case 40:
                    return
                        "Brak nagłówka w pamięci RAM. Ten błąd pojawia się także w przypadku wystąpienia błędu blokującego tryb fiskalny";
                case 41:
                    return "Błąd napisu <numer_kasy> (za długi lub zawierający błędne znaki)";
                case 42:
                    return "Błąd napisu <numer_kasjera>";
                case 43:
                    return "Błąd napisu <numer_par>";
                case 44:
                    return "Błąd napisu <kontrahent>";
                case 45:
                    return "Błąd napisu <terminal>";
                case 46:
                    return "Błąd napisu <nazwa_karty>";
                case 47:
                    return "Błąd napisu <numer_karty>";
                case 48:
                    return "Błąd napisu <data_m>";
                case 49:
                    return "Błąd napisu <data_r>";
                case 50:
                    return "Błąd napisu <kod_autoryz>";
                case 51:
                    return "Błąd wartości <kwota>";
                case 82:
                    return "Przekroczona liczba programowania kodów autoryzacyjnych przez RS\nNiedozwolony rozkaz w bieżącym stanie urządzenia";
                case 83:
                    return "Zła wartość kaucji przesłanej w $z";
                case 84:
                    return "Przekroczona liczba wysłanych napisów na wyświetlacz\nPrzekroczony limit wystawionych faktur VAT";
                case 90:
                    return "Operacja tylko z kaucjami: nie można wysłać towarów";
                case 91:
                    return "Była wysłana forma płatności: nie można wysłać towarów\nBłąd w zakończeniu transakcji związany z formami płatności";
                case 92:
                    return "Przepełnienie bazy towarowej";
                case 93:
                    return "Błąd anulowania formy płatności";
                case 94:
                    return "Przekroczenie maksymalnej kwoty sprzedaży";
                case 95:
                    return "Próba ponownego rozpoczęcia transakcji (drukarka w trybie transakcji)";
                case 96:
                    return "Przekroczony limit czasu na wydruk paragonu (20 minut)";
                case 97:
                    return "Blokada sprzedaży z powodu słabego akumulatora";
                case 98:
                    return "Blokada sprzedaży z powodu założonej zwory serwisowej";
                case 99:
                    return
                        "Niedozwolony rozkaz w trakcie wystawiania faktury lub rozkaz związany z fakturą w trybie paragonu.";
                case 110:
                    return "Brak miejsca w pamięci podręcznej kopii elektronicznej.";
                case 111:
                    return "Dane z pamięci podręcznej kopii nieprzeniesione na nośnik.";
                case 112:
                    return "Drukarka nie jest gotowa, spróbuj ponownie.";
                case 113:
                    return
                        @"Waluta ewidencyjna była już zmieniona po ostatnim raporcie dobowym,-Blokada sprzedaży z powodu nieudanej próby automatycznej zmiany waluty,";
                case 150:
                    return "Usługa o podanym identyfikatorze nie jest uruchomiona.";
                case 255:
                    return "Nierozpoznana komenda";
                default:
                    return "Nieokreślony błąd";
            }
        }

    }
}
