/*
 * Maps numeric error codes from a fiscal receipt printer to Polish, human-readable descriptions;
 * the texts cover protocol frames, fiscal memory, transactions, VAT, reports, the electronic copy
 * and printed graphics. The constructor creates a dictionary from PosnetErrorCode members to text
 * and fills it once through Initialize, and GetErrorDescription afterwards only reads it. A caller
 * passes the raw integer. The method checks that the integer is a declared PosnetErrorCode member,
 * then either returns the stored text or builds a generic unknown-code message that carries the
 * number. Adding a code therefore takes two steps: a member in PosnetErrorCode and a matching Add
 * call in Initialize.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal;

/// <summary>
/// The class has only a parameterless constructor, so whatever builds it through this attribute
/// needs to supply nothing, and each instance fills its own dictionary.
/// </summary>
[Dependency]
public class PosnetErrorDescription : IPosnetErrorDescription
{
    /// <summary>
    /// Keyed by the enum rather than by int, so every lookup depends on GetErrorDescription
    /// converting the raw code first. It is written only during construction and only read
    /// afterwards. Many keys share the same text, which is allowed, but each key may be added only
    /// once.
    /// </summary>
    private readonly IDictionary<PosnetErrorCode, string> codes;

    /// <summary>
    /// Construction does all the work: 299 entries are inserted here, so an instance is ready for
    /// lookups as soon as the constructor returns.
    /// </summary>
    public PosnetErrorDescription()
    {
        // The dictionary must exist before Initialize runs, because every Add call there writes
        // into it; swapping these two lines would end in a NullReferenceException.
        codes = new Dictionary<PosnetErrorCode, string>();
        // If any Add call throws, for example on a repeated key, the exception leaves the
        // constructor and no instance is created.
        Initialize();
    }

    /// <summary>
    /// code is the raw integer received from the device. The result is never null: it is either
    /// stored text or the formatted fallback, and no entry added in Initialize is null.
    /// </summary>
    public string GetErrorDescription(int code)
    {
        // Enum.IsDefined is true only for a value equal to a declared member, so a bitwise
        // combination of members or any other integer takes the fallback branch. For a defined
        // value, the cast and the indexer fetch the stored text; for example,
        // (int)PosnetErrorCode.PROTO_ERR_CRC_INVALID returns "Zła suma kontolna". A member
        // declared in PosnetErrorCode but missing from Initialize passes this check and then makes
        // the indexer throw KeyNotFoundException. If no member has the value 12345, passing it
        // yields "Nie znany kod błędu - 12345".
        if (Enum.IsDefined(typeof(PosnetErrorCode), code))
        { return codes[(PosnetErrorCode)code]; }
        else
        { return string.Format("Nie znany kod błędu - {0}", code); }
    }

    /// <summary>
    /// Called only from the constructor. The order of the Add calls does not affect lookup; what
    /// matters is that each PosnetErrorCode member appears exactly once. Dictionary.Add throws
    /// ArgumentException on a key already present, and two members declared with the same numeric
    /// value count as the same key. Texts are stored and returned exactly as written, including any
    /// leading space or punctuation, so callers that display them show them verbatim.
    /// </summary>
    private void Initialize()
    {
        // Protocol-level codes with the PROTO_ERR_ prefix: per their texts, these are frame faults
        // such as an unknown command, a missing mandatory field, a conversion failure, token,
        // checksum and length errors, and a full input buffer or queue.
        codes.Add(PosnetErrorCode.PROTO_ERR_CMD_UNKNOWN, "Nierozpoznana komenda");
        codes.Add(PosnetErrorCode.PROTO_ERR_CMD_MANDATORY_FIELDS, "Brak obowiązkowego pola");
        // The text carries its own worked example: an amount sent with a decimal comma as 12,34,
        // where the field expects hundredths as 1234, or a value outside the allowed range.
        codes.Add(PosnetErrorCode.PROTO_ERR_DATA_CONVERSION, "Błąd konwersji pola (np.: przesłana została wartość z przecinkiem w polu którego wartość przesyła się w częściach setnych np.: 12,34 zamiast 1234, lub przekroczony zakres danych)");
        codes.Add(PosnetErrorCode.PROTO_ERR_TOKEN_INVALID, "Błędny token");
        codes.Add(PosnetErrorCode.PROTO_ERR_CRC_INVALID, "Zła suma kontolna");
        codes.Add(PosnetErrorCode.PROTO_ERR_FLD_INVALID, "Puste pole (kolejno dwa tabulatory)");
        codes.Add(PosnetErrorCode.PROTO_ERR_CMD_LENGTH, "Niewłaściwa długość nazwy rozkazu");
        codes.Add(PosnetErrorCode.PROTO_ERR_TOKEN_LENGTH, " Niewłaściwa długość tokena");
        codes.Add(PosnetErrorCode.PROTO_ERR_CRC_LENGTH, " Niewłaściwa długość sumy kontrolnej");
        codes.Add(PosnetErrorCode.PROTO_ERR_DATA_LENGTH, " Niewłaściwa długość pola danych");
        codes.Add(PosnetErrorCode.PROTO_ERR_INPUT_BUFFER_OVERRUN, " Zapełniony bufor odbiorczy");
        codes.Add(PosnetErrorCode.PROTO_ERR_CMD_IMMEDIATE_FORBIDDEN, " Nie można wykonać rozkazu w trybie natychmiastowym");
        codes.Add(PosnetErrorCode.PROTO_ERR_TOKEN_NOT_FOUND, " Nie znaleziono rozkazu o podanym tokenie");
        codes.Add(PosnetErrorCode.PROTO_ERR_INPUT_QUEUE_FULL, " Zapełniona kolejka wejściowa");
        codes.Add(PosnetErrorCode.PROTO_ERR_SYNTAX, " Błąd budowy ramki");
        // From here on the names use the ERR_ prefix. ERR_CANCEL describes a cancelled or
        // interrupted function rather than a device fault.
        codes.Add(PosnetErrorCode.ERR_CANCEL, "błąd nietypowy -0 rezygnacja, przerwanie funkcji");
        // ERR_UNKN and the six ERR_ASSERT_ codes below all map to one generic text about the
        // register failing an operation, so a caller cannot tell them apart by description; only
        // the numeric code distinguishes them.
        codes.Add(PosnetErrorCode.ERR_UNKN, "Błąd wykonywania operacji przez kasę.");
        codes.Add(PosnetErrorCode.ERR_ASSERT_FM, "Błąd wykonywania operacji przez kasę.");
        codes.Add(PosnetErrorCode.ERR_ASSERT_DB, "Błąd wykonywania operacji przez kasę.");
        codes.Add(PosnetErrorCode.ERR_ASSERT_SALE, "Błąd wykonywania operacji przez kasę.");
        codes.Add(PosnetErrorCode.ERR_ASSERT_UI, "Błąd wykonywania operacji przez kasę.");
        codes.Add(PosnetErrorCode.ERR_ASSERT_CFG, "Błąd wykonywania operacji przez kasę.");
        codes.Add(PosnetErrorCode.ERR_ASSERT_CM, "Błąd wykonywania operacji przez kasę.");
        // Access group: a function locked in configuration, a service jumper found or not found,
        // and password errors. Per their texts, WRONG_PASSWORD_FORMAT concerns syntax and
        // WRONG_AUTHORIZATION a mismatch with the stored password.
        codes.Add(PosnetErrorCode.ERR_OPER_BLOCKED, "Funkcja zablokowana w konfiguracji");
        codes.Add(PosnetErrorCode.ERR_SERVICE_SWITCH_FOUND, "Znaleziono zworę serwisową");
        codes.Add(PosnetErrorCode.ERR_SERVICE_SWITCH_NOT_FOUND, "Nie znaleziono zwory");
        codes.Add(PosnetErrorCode.ERR_WRONG_PASSWORD_FORMAT, "Błędne hasło w sensie niezgodności z poprawnością składniową");
        codes.Add(PosnetErrorCode.ERR_WRONG_AUTHORIZATION, "Błędne hasło w sensie niezgodności z tym z bazy");
        // Daily report texts: an attempt at a zero report, a missing daily report and a missing
        // memory record.
        codes.Add(PosnetErrorCode.ERR_RD_ZERO, "Próba wykonania raportu zerowego");
        codes.Add(PosnetErrorCode.ERR_RD_NOT_PRINTED, "Brak raportu dobowego.");
        codes.Add(PosnetErrorCode.ERR_FM_NO_REC, "Brak rekordu w pamięci.");
        codes.Add(PosnetErrorCode.ERR_WRONG_VALUE, "Błędna wartość");
        codes.Add(PosnetErrorCode.ERR_WRONG_CONTROL_CODE, "Wprowadzono nieprawidłowy kod kontrolny");
        // Clock errors are split by mode, with one text for fiscal and one for non-fiscal
        // operation.
        codes.Add(PosnetErrorCode.ERR_CLOCK_RTC_FSK, "Błąd zegara w trybie fiskalnym");
        codes.Add(PosnetErrorCode.ERR_CLOCK_RTC_NFSK, "Błąd zegara w trybie niefiskalnym");
        // ERR_AUTH_ codes concern time-limited authorization: already authorized indefinitely,
        // authorization not started, a code entered twice, bad values, sales blocked after the
        // working time ran out, a bad code, a lockout after too many wrong codes, and all codes
        // used.
        codes.Add(PosnetErrorCode.ERR_AUTH_AUTHORIZED, "Drukarka już autoryzowana, bezterminowo");
        codes.Add(PosnetErrorCode.ERR_AUTH_NOT_STARTED, "Nie rozpoczęto jeszcze autoryzacji");
        codes.Add(PosnetErrorCode.ERR_AUTH_WAS_ADDED, "Kod już wprowadzony");
        codes.Add(PosnetErrorCode.ERR_AUTH_DAY_CNT, "Próba wprowadzenia błędnych wartości");
        codes.Add(PosnetErrorCode.ERR_AUTH_BLOCKED, "Minął czas pracy kasy, sprzedaż zablokowana");
        codes.Add(PosnetErrorCode.ERR_AUTH_BAD_CODE, "Błędny kod autoryzacji");
        codes.Add(PosnetErrorCode.ERR_AUTH_TOO_MANY_WRONG_CODES, "Blokada autoryzacji. Wprowadź kod z klawiatury.");
        codes.Add(PosnetErrorCode.ERR_AUTH_ALL_CODES_USED, "Użyto już maksymalnej liczby kodów");
        // Overflow of the minimum and maximum statistics and of the cash balance. The payout text
        // states that a balance going negative is taken as zero.
        codes.Add(PosnetErrorCode.ERR_STAT_MIN_OVF, "Przepełnienie statystyki minimalnej");
        codes.Add(PosnetErrorCode.ERR_STAT_MAX_OVF, "Przepełnienie statystyki maksymalnej");
        codes.Add(PosnetErrorCode.ERR_CASH_IN_MAX_OVF, "Przepełnienie stanu kasy");
        codes.Add(PosnetErrorCode.ERR_CASH_OUT_BELOW_0, "Wartość stanu kasy po wypłacie staje się ujemna (przyjmuje się stan zerowy kasy)");
        // Configuration-value errors start here: IP address, tone number, drawer impulse length,
        // VAT rate, sleep and power-off times, display contrast, backlight and fade delay, header
        // or footer line length, communication and protocol settings, port identifiers and
        // advertising text numbers.
        codes.Add(PosnetErrorCode.ERR_INVALID_IP_ADDR, "Błędny adres IP");
        codes.Add(PosnetErrorCode.ERR_INVALID_TONE_NUMBER, "Błąd numeru tonu");
        codes.Add(PosnetErrorCode.ERR_ILLEGAL_DRAWER_IMPULSE_LEN, "Błąd długości impulsu szuflady");
        codes.Add(PosnetErrorCode.ERR_ILLEGAL_VAT_RATE, "Błąd stawki VAT");
        codes.Add(PosnetErrorCode.ERR_INVALID_SLEEP_TIME, "Błąd czasu uśpienia");
        codes.Add(PosnetErrorCode.ERR_INVALID_TURNOFF_TIME, "Błąd czasu wyłączenia");
        codes.Add(PosnetErrorCode.ERR_CONFIG_SET, "Błędne parametry konfiguracji");
        codes.Add(PosnetErrorCode.ERR_ILLEGAL_DSP_CONTRAST, "Błędna wartość kontrastu wyświetlacza");
        codes.Add(PosnetErrorCode.ERR_ILLEGAL_DSP_LUMIN, "Błędna wartość podświetlenia wyświetlacza");
        codes.Add(PosnetErrorCode.ERR_ILLEGAL_DSP_OFF_DELAY, "Błędna wartość czasu zaniku podświetlenia");
        codes.Add(PosnetErrorCode.ERR_LINE_TOO_LONG, "Za długa linia nagłówka albo stopki");
        codes.Add(PosnetErrorCode.ERR_ILLEGAL_COMM_CFG, "Błędna konfiguracja komunikacji");
        codes.Add(PosnetErrorCode.ERR_ILLEGAL_PROTOCOL_CFG, "Błędna konfiguracja protokołu kom.");
        codes.Add(PosnetErrorCode.ERR_ILLEGAL_PORT, "Błędny identyfikator portu");
        codes.Add(PosnetErrorCode.ERR_ILLEGAL_INFO_TXT_NUM, "Błędny numer tekstu reklamowego");
        // Time-range entries; the ILLEGAL_HOUR_DIFF text refers to an hour range of 0 to 23.
        codes.Add(PosnetErrorCode.ERR_ILLEGAL_TIME_DIFF, "Podany czas wychodzi poza wymagany zakres");
        codes.Add(PosnetErrorCode.ERR_ILLEGAL_TIME, "Podana data/czas niepoprawne");
        codes.Add(PosnetErrorCode.ERR_ILLEGAL_HOUR_DIFF, "Inna godzina w różnicach czasowych 0<=>23");
        codes.Add(PosnetErrorCode.ERR_ILLEGAL_DSP_LINE_CONTENT, "Błędna zawartość tekstu w linii wyświetlacza");
        codes.Add(PosnetErrorCode.ERR_ILLEGAL_DSP_SCROLL_VALUE, "Błędna wartość dla przewijania na wyświetlaczu");
        codes.Add(PosnetErrorCode.ERR_ILLEGAL_PORT_CFG, "Błędna konfiguracja portu");
        codes.Add(PosnetErrorCode.ERR_INVALID_MONITOR_CFG, "Błędna konfiguracja monitora transakcji");
        // The busy-port codes differ by what holds the port: the computer, TCP/IP, the monitor,
        // tunnelling or KE reading. ERR_PORT_BUSY is the variant with no owner named.
        codes.Add(PosnetErrorCode.ERR_PORT_BUSY_PC, "Port zajęty przez komputer");
        codes.Add(PosnetErrorCode.ERR_PORT_BUSY_TCPIP, "Port zajęty przez TCP/IP");
        codes.Add(PosnetErrorCode.ERR_PORT_BUSY_SALE_MON, "Port zajęty przez monitor");
        codes.Add(PosnetErrorCode.ERR_PORT_BUSY, "Port zajęty");
        codes.Add(PosnetErrorCode.ERR_PORT_BUSY_TUNNEL, "Port zajęty przez tunelowanie");
        codes.Add(PosnetErrorCode.ERR_PORT_BUSY_FSP, "Port zajęty przez odczyt KE");
        codes.Add(PosnetErrorCode.ERR_ETH_CONFIG, "Nieprawidłowa konfiguracja Ethernetu");
        codes.Add(PosnetErrorCode.ERR_ILLEGAL_DSP_ID, "Nieprawidłowy typ wyświetlacza");
        codes.Add(PosnetErrorCode.ERR_ILLEGAL_DSP_ID_FOR_OFF_DELAY, "Dla tego typu wyświetlacza nie można ustawić czasu zaniku podświetlenia");
        codes.Add(PosnetErrorCode.ERR_ILLEGAL_POWER_IND_INTERVAL, "Wartość czasu spoza zakresu");
        codes.Add(PosnetErrorCode.ERR_ILLEGAL_CODE_PAGE_CFG, "Błędna numer strony kodowej");
        codes.Add(PosnetErrorCode.ERR_INVALID_MONITOR_FRAME_CFG, "Błędna konfiguracja ramki monitora transakcji");
        // Interface restrictions: functions unavailable while DHCP is active, DHCP allowed only
        // over ethernet, and the Thermal protocol unavailable over TCP/IP.
        codes.Add(PosnetErrorCode.ERR_DHCP_ACTIVE_FUNCTION_UNAVAILABLE, "DHCP aktywne. Funkcja niedostępna.");
        codes.Add(PosnetErrorCode.ERR_DHCP_FORBIDDEN, "DHCP dozwolone tylko przy transmisji ethernet.");
        codes.Add(PosnetErrorCode.ERR_THERMAL_OVER_TCPIP, "Protokół Thermal jest niedostępny po interfejsie TCP/IP.");
        // Test results, followed by a lack of memory for initialising the printer database.
        codes.Add(PosnetErrorCode.ERR_TEST, "Negatywny wynik testu");
        codes.Add(PosnetErrorCode.ERR_TEST_NO_CONF, "Brak testowanej opcji w konfiguracji");
        codes.Add(PosnetErrorCode.ERR_DF_DB_NO_MEM, "Brak pamięci na inicjalizację bazy drukarkowej");
        // ERR_FATAL_FM and the ERR_FM_ codes describe the fiscal memory module: disconnection,
        // write and checksum failures, control blocks, record ids, the start address, unique
        // number handling, limits on RAM clears and daily reports, and verification against NVR
        // data.
        codes.Add(PosnetErrorCode.ERR_FATAL_FM, "Błąd fatalny modułu fiskalnego.");
        codes.Add(PosnetErrorCode.ERR_FM_NCONN, "Wypięta pamięć fiskalna");
        codes.Add(PosnetErrorCode.ERR_FM_WRITE, "Błąd zapisu");
        codes.Add(PosnetErrorCode.ERR_FM_UNKN, "Błąd nie ujęty w specyfikacji bios");
        codes.Add(PosnetErrorCode.ERR_FM_CHKSUM_CNT, "Błędne sumy kontrolne");
        codes.Add(PosnetErrorCode.ERR_FM_CTRL_BLK_0, "Błąd w pierwszym bloku kontrolnym");
        codes.Add(PosnetErrorCode.ERR_FM_CTRL_BLK_1, "Błąd w drugim bloku kontrolnym");
        codes.Add(PosnetErrorCode.ERR_FM_BAD_REC_ID, "Błędny id rekordu");
        codes.Add(PosnetErrorCode.ERR_FM_DATA_ADDR_INIT, "Błąd inicjalizacji adresu startowego");
        codes.Add(PosnetErrorCode.ERR_FM_DATA_ADDR_INITED, "Adres startowy zainicjalizowany");
        codes.Add(PosnetErrorCode.ERR_FM_NU_PRESENT, "Numer unikatowy już zapisany");
        codes.Add(PosnetErrorCode.ERR_FM_NU_NO_PRESENT_FSK, "Brak numeru w trybie fiskalnym");
        codes.Add(PosnetErrorCode.ERR_FM_NU_WRITE, "Błąd zapisu numeru unikatowego");
        codes.Add(PosnetErrorCode.ERR_FM_NU_FULL, "Przepełnienie numerów unikatowych");
        codes.Add(PosnetErrorCode.ERR_FM_NU_LANG, "Błędny język w numerze unikatowym");
        codes.Add(PosnetErrorCode.ERR_FM_TIN_CNT, "Więcej niż jeden NIP");
        codes.Add(PosnetErrorCode.ERR_FM_READ_ONLY_NFSK, "Drukarka w trybie do odczytu bez rekordu fiskalizacji");
        codes.Add(PosnetErrorCode.ERR_FM_CLR_RAM_CNT, "Przekroczono liczbę zerowań RAM");
        codes.Add(PosnetErrorCode.ERR_FM_REP_DAY_CNT, "Przekroczono liczbę raportów dobowych");
        codes.Add(PosnetErrorCode.ERR_FM_VERIFY_NU, "Błąd weryfikacji numeru unikatowego");
        codes.Add(PosnetErrorCode.ERR_FM_VERIFY_STAT, "Błąd weryfikacji statystyk z RD.");
        codes.Add(PosnetErrorCode.ERR_FM_VERIFY_NVR_READ, "Błąd odczytu danych z NVR do weryfikacji FM");
        codes.Add(PosnetErrorCode.ERR_FM_VERIFY_NVR_WRITE, "Błąd zapisu danych z NVR do weryfikacji FM");
        codes.Add(PosnetErrorCode.ERR_FM_CTRL_BLK_2, "Pamięć fiskalna jest mała");
        codes.Add(PosnetErrorCode.ERR_FM_DATA_ADDR_NO_INITED, "Nie zainicjalizowany obszar danych w pamięci fiskalnej");
        codes.Add(PosnetErrorCode.ERR_FM_NU_FORMAT, "Błędny format numeru unikatowego");
        codes.Add(PosnetErrorCode.ERR_FM_REC_BAD_CNT, "Za dużo błędnych bloków w FM");
        codes.Add(PosnetErrorCode.ERR_FM_NO_BADBLK_MARKER, "Błąd oznaczenia błędnego bloku");
        // Record-level fiscal memory errors: an empty area, and a record dated later than the
        // previous one.
        codes.Add(PosnetErrorCode.ERR_FM_REC_EMPTY, "Rekord w pamięci fiskalnej nie istnieje -0 obszar pusty");
        codes.Add(PosnetErrorCode.ERR_FM_REC_DATE, "Rekord w pamięci fiskalnej z datą późniejszą od poprzedniego");
        // The ERR_FM_EC_ entries cover reading and writing the daily report hash and its
        // verification information, the medium label, and electronic copy integrity.
        codes.Add(PosnetErrorCode.ERR_FM_EC_READ_SHA1, "Błąd odczytu skrótu raportu dobowego.");
        codes.Add(PosnetErrorCode.ERR_FM_EC_WRITE_SHA1, "Błąd zapisu skrótu raportu dobowego.");
        codes.Add(PosnetErrorCode.ERR_FM_EC_READ_VERIFY_SHA1, "Błąd odczytu informacji o weryfikacji skrótu raportu dobowego.");
        codes.Add(PosnetErrorCode.ERR_FM_EC_WRITE_VERIFY_SHA1, "Błąd zapisu informacji o weryfikacji skrótu raportu dobowego.");
        codes.Add(PosnetErrorCode.ERR_FM_EC_READ_LABEL, "Błąd odczytu etykiety nośnika.");
        codes.Add(PosnetErrorCode.ERR_FM_EC_WRITE_LABEL, "Błąd zapisu etykiety nośnika.");
        codes.Add(PosnetErrorCode.ERR_FM_EC_INTEGRITY, "Niezgodność danych kopii elektonicznej.");
        // Invoice area codes, with FV in the names: broken bit data, an area that is not empty, no
        // room for new invoices, and a sum of invoices from daily reports that exceeds the invoice
        // counter.
        codes.Add(PosnetErrorCode.ERR_FM_FV_AREA_DATA_ERROR, "Błędne dane w obszarze bitów faktur, brak ciągłości, zaplątany gdzieś bit lub podobne");
        codes.Add(PosnetErrorCode.ERR_FM_FV_AREA_NOT_EMPTY, "Błąd w obszarze faktur. Obszar nie jest pusty.");
        codes.Add(PosnetErrorCode.ERR_FM_FV_AREA_FULL, "Brak miejsca na nowe faktury");
        codes.Add(PosnetErrorCode.ERR_FM_FV_RD_CNT, "Suma faktur z raportów dobowych jest większa od licznika faktur.");
        // Errors in the copy module ID area, followed by a failed fiscalization.
        codes.Add(PosnetErrorCode.ERR_FM_EC_ECMID_DATA_ERROR, "Błąd w obszarze ID modułu kopii.");
        codes.Add(PosnetErrorCode.ERR_FM_EC_ECMID_WRITE, "Błąd zapisu ID modułu kopii.");
        codes.Add(PosnetErrorCode.ERR_FM_EC_ECMID_AREA_FULL, "Obszar ID modułu kopii zapełniony.");
        codes.Add(PosnetErrorCode.ERR_FM_INCOMPLETE_FSK, "nieudana fiskalizacja");
        // ERR_TR_ codes concern the receipt transaction: totalizer, payment form and change
        // limits, packaging values, zero payments, and discount or surcharge amounts.
        codes.Add(PosnetErrorCode.ERR_TR_TOT_OVR, "Przekroczony zakres totalizerów paragonu.");
        codes.Add(PosnetErrorCode.ERR_TR_PF_OVR, "Wpłata formą płatności przekracza max. wpłatę.");
        codes.Add(PosnetErrorCode.ERR_TR_PF_SUM_OVR, "Suma form płatności przekracza max. wpłatę.");
        // ERR_PAYMENT_OVR lacks the TR_ prefix but sits in this payment group; keys are matched by
        // enum value, so the name prefix has no effect on lookup.
        codes.Add(PosnetErrorCode.ERR_PAYMENT_OVR, "Formy płatności pokrywają już do zapłaty.");
        codes.Add(PosnetErrorCode.ERR_TR_CHANGE_OVR, "Wpłata reszty przekracza max. wpłatę.");
        // ERR_TR_CHANGE_SUM_OVR has the same text as ERR_TR_PF_SUM_OVR three lines above, so both
        // codes produce identical descriptions.
        codes.Add(PosnetErrorCode.ERR_TR_CHANGE_SUM_OVR, "Suma form płatności przekracza max. wpłatę.");
        codes.Add(PosnetErrorCode.ERR_TR_TOTAL_OVR, "Przekroczony zakres total.");
        codes.Add(PosnetErrorCode.ERR_TR_FISC_OVR, "Przekroczony maksymalny zakres paragonu.");
        codes.Add(PosnetErrorCode.ERR_TR_PACK_OVR, "Przekroczony zakres wartości opakowań.");
        codes.Add(PosnetErrorCode.ERR_TR_PACK_STORNO_OVR, "Przekroczony zakres wartości opakowań przy stornowaniu.");
        codes.Add(PosnetErrorCode.ERR_TR_PF_REST_TOO_BIG, "Wpłata reszty zbyt duża");
        codes.Add(PosnetErrorCode.ERR_TR_PF_ZERO, "Wpłata formą płatności wartości 0");
        // Discount and surcharge checks: base amount range, amount after discount, calculation
        // failure, a base of zero or below, a zero discount, and a result of zero or below.
        codes.Add(PosnetErrorCode.ERR_TR_DISCNT_BASE_OVR, "Przekroczony zakres kwoty bazowej rabatu/narzutu");
        codes.Add(PosnetErrorCode.ERR_TR_DISCNT_AFTER_OVR, "Przekroczony zakres kwoty po rabacie / narzucie");
        codes.Add(PosnetErrorCode.ERR_TR_DISCNT_CALC, "Błąd obliczania rabatu/narzutu");
        codes.Add(PosnetErrorCode.ERR_TR_DISCNT_BASE_NEGATIVE_OR_ZERO, "Wartość bazowa ujemna lub równa 0");
        codes.Add(PosnetErrorCode.ERR_TR_DISCNT_ZERO, "Wartość rabatu/narzutu zerowa");
        codes.Add(PosnetErrorCode.ERR_TR_DISCNT_AFTER_NEGATIVE_OR_ZERO, "Wartość po rabacie ujemna lub równa 0");
        // Operations refused because of the transaction state, then field and setup errors: VAT
        // field, missing or already programmed header, no active VAT rates, no transaction mode,
        // price or quantity not above zero, and a wrong or zero total.
        codes.Add(PosnetErrorCode.ERR_TR_STORNO_NOT_ALLOWED, "Niedozwolone stornowanie towaru.Błędny stan transakcji.");
        codes.Add(PosnetErrorCode.ERR_TR_DISCNT_NOT_ALLOWED, "Niedozwolony rabat/narzut.Błędny stan transakcji.");
        codes.Add(PosnetErrorCode.ERR_TR_FLD_VAT, "Błąd pola VAT.");
        codes.Add(PosnetErrorCode.ERR_NO_HDR, "Brak nagłówka");
        codes.Add(PosnetErrorCode.ERR_HDR, "Zaprogramowany nagłówek");
        codes.Add(PosnetErrorCode.ERR_NO_VAT, "Brak aktywnych stawek VAT.");
        codes.Add(PosnetErrorCode.ERR_NO_TRNS_MODE, "Brak trybu transakcji.");
        codes.Add(PosnetErrorCode.ERR_TR_FLD_PRICE, "Błąd pola cena ( cena <= 0 )");
        codes.Add(PosnetErrorCode.ERR_TR_FLD_QUANT, "Błąd pola ilość ( ilość <= 0 )");
        codes.Add(PosnetErrorCode.ERR_TR_FLD_TOTAL, "Błąd kwoty total");
        codes.Add(PosnetErrorCode.ERR_TR_FLD_TOTAL_ZERO, "Błąd kwoty total, równa zero");
        // Overflow of the daily totalizers, which is separate from the receipt totalizer overflow
        // in ERR_TR_TOT_OVR.
        codes.Add(PosnetErrorCode.ERR_TOT_OVR, "Przekroczony zakres totalizerów dobowych.");
        // ERR_RTC_ codes concern setting the clock: a repeated setting, too large a date
        // difference, a change of more than an hour in user fiscal mode, a bad format such as
        // month 13, and a date earlier than the last module entry.
        codes.Add(PosnetErrorCode.ERR_RTC_WAS_SET, "Próba ponownego ustawienia zegara.");
        codes.Add(PosnetErrorCode.ERR_RTC_DIFF, "Zbyt duża różnica dat");
        codes.Add(PosnetErrorCode.ERR_RTC_HOUR, "Różnica większa niż godzina w trybie użytkownika w trybie fiskalnym.");
        codes.Add(PosnetErrorCode.ERR_RTC_BAD_FORMAT, "Zły format daty (np. 13 miesiąc )");
        codes.Add(PosnetErrorCode.ERR_RTC_FM_DATE, "Data wcześniejsza od ostatniego zapisu do modułu");
        codes.Add(PosnetErrorCode.ERR_RTC, "Błąd zegara.");
        // VAT rate definition errors: the change count exceeded, identical rates, bad values, and
        // all rates inactive.
        codes.Add(PosnetErrorCode.ERR_VAT_CHNG_CNT, "Przekroczono maksymalną liczbę zmian stawek VAT");
        codes.Add(PosnetErrorCode.ERR_VAT_SAME, "Próba zdefiniowana identycznych stawek VAT");
        codes.Add(PosnetErrorCode.ERR_VAT_VAL, "Błędne wartości stawek VAT");
        codes.Add(PosnetErrorCode.ERR_VAT_NO_ACTIVE, "Próba zdefiniowania stawek VAT wszystkich nieaktywnych");
        // Field checks for the tax number and for the fiscal memory unique number.
        codes.Add(PosnetErrorCode.ERR_FLD_TIN, "Błąd pola NIP.");
        codes.Add(PosnetErrorCode.ERR_FM_ID, "Błąd numeru unikatowego pamięci fiskalnej.");
        // Device state codes, mostly in opposite pairs: fiscal versus non-fiscal mode, read-only
        // versus not read-only, and non-zero versus zero totalizers, plus a device already in
        // transaction mode.
        codes.Add(PosnetErrorCode.ERR_FISC_MODE, "Urządzenie w trybie fiskalnym.");
        codes.Add(PosnetErrorCode.ERR_NO_FISC_MODE, "Urządzenie w trybie niefiskalnym.");
        codes.Add(PosnetErrorCode.ERR_TOT_NOT_ZERO, "Niezerowe totalizery.");
        codes.Add(PosnetErrorCode.ERR_READ_ONLY, "Urządzenie w stanie tylko do odczytu.");
        codes.Add(PosnetErrorCode.ERR_NO_READ_ONLY, "Urządzenie nie jest w stanie tylko do odczytu.");
        codes.Add(PosnetErrorCode.ERR_TRNS_MODE, "Urządzenie w trybie transakcji.");
        codes.Add(PosnetErrorCode.ERR_TOT_ZERO, "Zerowe totalizery.");
        // Currency calculation overflow in multiplication or division, and an attempt to end a
        // positive receipt with value 0.
        codes.Add(PosnetErrorCode.ERR_CURR_CALC, "Błąd obliczeń walut, przepełnienie przy mnożeniu lub dzieleniu.");
        codes.Add(PosnetErrorCode.ERR_TR_END_VAL_0, "Próba zakończenia pozytywnego paragonu z wartością 0");
        // ERR_REP_ codes validate report ranges: start and end date formats, a monthly report run
        // within that month, a start date after today, an end date before fiscalization, a zero
        // number, a start number greater than the end number, a number too large, and a start date
        // after the end date.
        codes.Add(PosnetErrorCode.ERR_REP_PER_DATE_FORMAT_FROM, "Błędy format daty początkowej");
        codes.Add(PosnetErrorCode.ERR_REP_PER_DATE_FORMAT_TO, "Błędy format daty końcowej");
        codes.Add(PosnetErrorCode.ERR_REP_PER_CURR_MONTH, "Próba wykonania raportu miesięcznego w danym miesiącu");
        codes.Add(PosnetErrorCode.ERR_REP_PER_DATE_START_GT_CURR, "Data początkowa późniejsza od bieżącej daty");
        codes.Add(PosnetErrorCode.ERR_REP_PER_DATE_END_GT_FISK, "Data końcowa wcześniejsza od daty fiskalizacji");
        codes.Add(PosnetErrorCode.ERR_REP_PER_NUM_ZERO, "Numer początkowy lub końcowy równy zero");
        codes.Add(PosnetErrorCode.ERR_REP_NUMBER_RANGE, "Numer początkowy większy od numeru końcowego");
        codes.Add(PosnetErrorCode.ERR_REP_PER_NUM_TOO_BIG, "Numer raportu zbyt duży");
        codes.Add(PosnetErrorCode.ERR_REP_DATE_RANGE, "Data początkowa późniejsza od daty końcowej");
        // Memory shortages in the text and transaction buffers, then payment forms that do not
        // cover the amount due or the change.
        codes.Add(PosnetErrorCode.ERR_REP_TXT_NO_MEM, "Brak pamięci w buforze tekstów.");
        codes.Add(PosnetErrorCode.ERR_TR_NO_MEM, "Brak pamięci w buforze transakcji");
        codes.Add(PosnetErrorCode.ERR_TR_END_PAYMENT, "Formy płatności nie pokrywają kwoty do zapłaty lub reszty.");
        // General printing errors: a bad line, empty text, too large a size or too many formatting
        // characters, a bad line count, a bad transaction state, a partly printed document, a
        // parameter error, and no print or transaction started.
        codes.Add(PosnetErrorCode.ERR_LINE, "Błędna linia");
        codes.Add(PosnetErrorCode.ERR_EMPTY_TXT, "Tekst pusty");
        codes.Add(PosnetErrorCode.ERR_SIZE, "Przekroczony rozmiar lub przekroczona liczba znaków formatujących");
        codes.Add(PosnetErrorCode.ERR_LINE_CNT, "Błędna liczba linii.");
        codes.Add(PosnetErrorCode.ERR_TR_BAD_STATE, "Błędny stan transakcji");
        codes.Add(PosnetErrorCode.ERR_PRN_START, "Jest wydrukowana część jakiegoś dokumentu");
        codes.Add(PosnetErrorCode.ERR_PAR, "Błąd parametru");
        codes.Add(PosnetErrorCode.ERR_FTR_NO_HDR, "Brak rozpoczęcia wydruku lub transakcji.");
        // Print configuration and maintenance date errors, then HEX input checks for an odd number
        // of characters or an invalid value.
        codes.Add(PosnetErrorCode.ERR_PRN_CFG_SET, "Błąd ustawień konfiguracyjnych wydruków / drukarki");
        codes.Add(PosnetErrorCode.ERR_WRONG_MAINTENANCE_TIME, "Data przeglądu wcześniejsza od systemowej");
        codes.Add(PosnetErrorCode.ERR_HEX_ODD, "Nieparzysta liczba danych w formacie HEX");
        codes.Add(PosnetErrorCode.ERR_HEX_PARAM, "Niepoprawna wartość dla formatu HEX");
        // ERR_DF_DB_ codes cover the printer database: a full database, an inactive or invalid
        // rate, name errors, rate assignment, a locked item, and an item not found.
        codes.Add(PosnetErrorCode.ERR_DF_DB_OVR, "Zapełnienie bazy");
        codes.Add(PosnetErrorCode.ERR_DF_DB_VAT_INACTIVE, "Stawka nieaktywna");
        codes.Add(PosnetErrorCode.ERR_DF_DB_VAT_INVALID, "Nieprawidłowa stawka VAT");
        codes.Add(PosnetErrorCode.ERR_DF_DB_NAME, "Błąd nazwy");
        codes.Add(PosnetErrorCode.ERR_DF_DB_NAME_VAT, "Błąd przypisania stawki");
        codes.Add(PosnetErrorCode.ERR_DF_DB_LOCKED, "Towar zablokowany");
        codes.Add(PosnetErrorCode.ERR_DF_DB_NAME_NOT_FOUND, "Nie znaleziono w bazie drukarkowej");
        codes.Add(PosnetErrorCode.ERR_AUTHORIZATION, "Błąd autoryzacji");
        // ERR_FORM_ codes describe report forms: identifiers for report, line, header and command,
        // too few parameters, start state, and a wide form printed on 57mm paper.
        codes.Add(PosnetErrorCode.ERR_FORM_ID, "Błędny identyfikator raportu");
        codes.Add(PosnetErrorCode.ERR_FORM_LINE_NO, "Błędny identyfikator linii raportu");
        codes.Add(PosnetErrorCode.ERR_FORM_HDR_NO, "Błędny identyfikator nagłówka raportu");
        codes.Add(PosnetErrorCode.ERR_FORM_PAR_CNT, "Zbyt mało parametrów raportu");
        codes.Add(PosnetErrorCode.ERR_FORM_NOT_STARTED, "Raport nie rozpoczęty");
        codes.Add(PosnetErrorCode.ERR_FORM_STARTED, "Raport rozpoczęty");
        codes.Add(PosnetErrorCode.ERR_FORM_CMD, "Błędny identyfikator komendy");
        codes.Add(PosnetErrorCode.ERR_FORM_NOT_WIDE, "Próba wydrukowania szerokiej formatki na papierze 57mm");
        // ERR_DB_REP_PLU_NOT_ACTIVE and ERR_FORM_NOT_STARTED both read as "Raport nie rozpoczęty",
        // so only the numeric code shows which group raised it.
        codes.Add(PosnetErrorCode.ERR_DB_REP_PLU_ACTIVE, "Raport już rozpoczęty");
        codes.Add(PosnetErrorCode.ERR_DB_REP_PLU_NOT_ACTIVE, "Raport nie rozpoczęty");
        codes.Add(PosnetErrorCode.ERR_DB_REP_PLU_VAT_ID, "Błędna stawka VAT");
        // Invoice print options (copy count, empty invoice number, print format), then discount
        // type and discount value range.
        codes.Add(PosnetErrorCode.ERR_FV_COPY_CNT, "Błędna liczba kopii faktur");
        codes.Add(PosnetErrorCode.ERR_FV_EMPTY_NUMBER, "Pusty numer faktury");
        codes.Add(PosnetErrorCode.ERR_FV_FORMAT, "Błędny format wydruku");
        codes.Add(PosnetErrorCode.ERR_DISCNT_TYPE, "Błędny typ rabatu/narzutu");
        codes.Add(PosnetErrorCode.ERR_TR_DISCNT_VALUE, "Wartość rabatu/narzutu spoza zakresu");
        // Identifier checks for tax rates and additional footers, power problems such as a weak
        // battery or no charger, and the payment form type.
        codes.Add(PosnetErrorCode.ERR_VAT_ID, "Błąd identyfikatora stawki podatkowej.");
        codes.Add(PosnetErrorCode.ERR_FTRLN_ID, "Błędny identyfikator dodatkowej stopki.");
        codes.Add(PosnetErrorCode.ERR_FTRLN_CNT, "Przekroczona liczba dodatkowych stopek.");
        codes.Add(PosnetErrorCode.ERR_ACC_LOW, "Zbyt słaby akumulator.");
        codes.Add(PosnetErrorCode.ERR_PF_TYPE, "Błędny identyfikator typu formy płatności.");
        codes.Add(PosnetErrorCode.ERR_CHARGER_NOT_CONNECTED, "Brak zasilacza.");
        codes.Add(PosnetErrorCode.ERR_SERVICE_NOT_FOUND, "Usługa o podanym identyfikatorze nie jest uruchomiona.");
        // The _VERIFY codes report failed verification of a computed value: discount, sale line,
        // packaging, payment form, fiscal value, positive and negative packaging totals, payments,
        // and change.
        codes.Add(PosnetErrorCode.ERR_DISCNT_VERIFY, "Błąd weryfikacji wartości rabatu/narzutu");
        codes.Add(PosnetErrorCode.ERR_LNTOT_VERIFY, "Błąd weryfikacji wartości linii sprzedaży");
        codes.Add(PosnetErrorCode.ERR_PACKTOT_VERIFY, "Błąd weryfikacji wartości opakowania");
        codes.Add(PosnetErrorCode.ERR_CURRTOT_VERIFY, "Błąd weryfikacji wartości formy płatności");
        codes.Add(PosnetErrorCode.ERR_ENDTOT_VERIFY, "Błąd weryfikacji wartości fiskalnej");
        codes.Add(PosnetErrorCode.ERR_ENDPACKPLUS_VERIFY, "Błąd weryfikacji wartości opakowań dodatnich");
        codes.Add(PosnetErrorCode.ERR_ENDPACKMINUS_VERIFY, "Błąd weryfikacji wartości opakowań ujemnych");
        codes.Add(PosnetErrorCode.ERR_ENDPAYMENT_VERIFY, "Błąd weryfikacji wartości wpłaconych form płatności");
        codes.Add(PosnetErrorCode.ERR_ENDCHANGE_VERIFY, "Błąd weryfikacji wartości reszt");
        // Void errors, split into a wrong quantity and a wrong value.
        codes.Add(PosnetErrorCode.ERR_STORNO_QNT, "Błąd stornowania, błędna ilość");
        codes.Add(PosnetErrorCode.ERR_STORNO_AMT, "Błąd stornowania, błędna wartość");
        // ERR_EC_ codes concern the electronic copy and its medium: space, readiness,
        // verification, too much cached data, a damaged buffer, a missing or unsuitable medium, a
        // missing file, a failed test, an empty cache, document type, and stale data.
        codes.Add(PosnetErrorCode.ERR_EC_NOT_ENOUGH_SPACE, "Stan kopii elektronicznej nie pozwala na wydrukowanie tego dokumentu.");
        codes.Add(PosnetErrorCode.ERR_EC_EDM_NOT_READY, "Brak nośnika lub operacja na nośniku trwa");
        codes.Add(PosnetErrorCode.ERR_EC_EDM_NOT_VERIFIED, "Nośnik nie jest poprawnie zweryfikowany");
        codes.Add(PosnetErrorCode.ERR_EC_DATA_PENDING, "Pamięć podręczna kopii elektronicznej zawiera zbyt dużą ilość danych.");
        codes.Add(PosnetErrorCode.ERR_EC_CACHE_BROKEN, "Uszkodzony bufor kopii elektronicznej. Nie powinien być tutaj <level> SDN?");
        codes.Add(PosnetErrorCode.ERR_EC_EDM_MISSING, "Brak nośnika");
        codes.Add(PosnetErrorCode.ERR_EC_EDM_INVALID, "Nośnik nieprawidłowy -0 nieodpowiedni dla wybranej operacji");
        codes.Add(PosnetErrorCode.ERR_EC_EDM_FILE_NOT_FOUND, "Brak pliku na nośniku.");
        codes.Add(PosnetErrorCode.ERR_EC_TEST_FAILED, "Nieprawidłowy wynik testu.");
        codes.Add(PosnetErrorCode.ERR_EC_NO_MEM_DATA, "Pusta pamięć podręczna.");
        codes.Add(PosnetErrorCode.ERR_EC_EDM_VERIFY_IN_PROGRESS, "Trwa weryfikacja nośnika");
        codes.Add(PosnetErrorCode.ERR_EC_DOC_TYPE, "Błędny typ dokumentu");
        codes.Add(PosnetErrorCode.ERR_EC_UNAVAILABLE, "Dane niedostępne (nieaktualne)");
        // Currency change rules: at most once after a daily report, not the currency already set,
        // a bad name, an automatic change, a bad rate value, and the change count exceeded.
        codes.Add(PosnetErrorCode.ERR_CURRENCY_ALREADY_CHANGED, "Nie można zmienić 2 raz waluty ewidencyjnej po RD.");
        codes.Add(PosnetErrorCode.ERR_CURRENCY_SAME, "Próba ustawienia już ustawionej waluty.");
        codes.Add(PosnetErrorCode.ERR_CURRENCY_INVALID_NAME, "Błędna nazwa waluty.");
        codes.Add(PosnetErrorCode.ERR_CURRENCY_SHOULD_CHANGE, "Automatyczna zmiana waluty.");
        codes.Add(PosnetErrorCode.ERR_CURRENCY_RATE, "Błędna wartość przelicznika kursu.");
        codes.Add(PosnetErrorCode.ERR_CURRENCY_CHNG_CNT, "Przekroczono maksymalną liczbę zmian walut.");
        // VAT definition with an old date, an automatic VAT change, and a missing date field.
        codes.Add(PosnetErrorCode.ERR_VAT_RTC_OLD, "Próba zdefiniowania stawek VAT ze starą datą.");
        codes.Add(PosnetErrorCode.ERR_VAT_SHOULD_CHANGE, "Automatyczna zmiana stawek VAT.");
        codes.Add(PosnetErrorCode.ERR_VAT_INVALID_DATE, "Brak pola daty.");
        // Authorization of forms and of fiscalization, followed by a drawer voltage error.
        codes.Add(PosnetErrorCode.ERR_LOTTO_AUTH_WRONG, "Nieprawidłowy kod autoryzacji formatki");
        codes.Add(PosnetErrorCode.ERR_LOTTO_AUTH_BLOCKED, "Autoryzacja formatki zablokowana");
        codes.Add(PosnetErrorCode.ERR_LOTTO_FORM_BLOCKED, "Formatka zablokowana");
        codes.Add(PosnetErrorCode.ERR_FISC_AUTH_MISSING, "Brak parametru autoryzacji fiskalizacji");
        codes.Add(PosnetErrorCode.ERR_FISC_AUTH_WRONG, "Nieprawidłowy kod autoryzacji fiskalizacji");
        codes.Add(PosnetErrorCode.ERR_ILLEGAL_DRAWER_VOLTAGE, "Błąd napięcia szuflady");
        // ERR_CODE2D_ codes validate two-dimensional code printing: empty content, paper and
        // memory limits, scale, Y2X ratio, stream length, column and row counts, error correction
        // level, and pixels per module.
        codes.Add(PosnetErrorCode.ERR_CODE2D_NOTHING_TO_PRINT, "Próba wydruku pustego kodu");
        codes.Add(PosnetErrorCode.ERR_CODE2D_OUT_OF_PAPER, "Kod przekracza obszar papieru");
        codes.Add(PosnetErrorCode.ERR_CODE2D_SCALE, "Nieprawidłowa wartość skali wydruku");
        codes.Add(PosnetErrorCode.ERR_CODE2D_Y2X_RATIO, "Nieprawidłowa wartość parametru Y2X ratio");
        codes.Add(PosnetErrorCode.ERR_CODE2D_OUT_OF_MEMORY, "Kod przekracza dopuszczalny obszar pamięci");
        codes.Add(PosnetErrorCode.ERR_CODE2D_TOO_LONG_DATA_STREAM, "Strumień wejściowy przekracza dopuszczalną długość");
        codes.Add(PosnetErrorCode.ERR_CODE2D_COLUMN_COUNT_OVERRANGE, "Liczba kolumn poza zakresem");
        codes.Add(PosnetErrorCode.ERR_CODE2D_ROW_COUNT_OVERRANGE, "Liczba wierszy poza zakresem");
        codes.Add(PosnetErrorCode.ERR_CODE2D_ECC_LEVEL_OVERRANGE, "Poziom korekcji błędów poza zakresem");
        codes.Add(PosnetErrorCode.ERR_CODE2D_PIXEL_PER_MODULE, "Liczba pikseli na moduł poza zakresem");
        // Unsupported barcode type, and read or write errors for stored barcodes.
        codes.Add(PosnetErrorCode.ERR_UNSAPPORTED_BARCODE, "Nieobsługiwany typ kodu kreskowego");
        codes.Add(PosnetErrorCode.ERR_BARCODE_WRITE, "Błąd zapisu kodu kreskowego");
        codes.Add(PosnetErrorCode.ERR_BARCODE_READ, "Błąd odczytu kodu kreskowego");
        // ERR_IMG_ codes handle stored graphics: slot number, an empty slot, a read-only image,
        // size, the memory limit, saving to the electronic copy and to flash, the printability
        // level, and data size.
        codes.Add(PosnetErrorCode.ERR_IMG_SLOT_NO_OVERRANGE, "numer grafiki poza zakresem");
        codes.Add(PosnetErrorCode.ERR_IMG_SLOT_EMPTY, "brak grafiki w slocie");
        codes.Add(PosnetErrorCode.ERR_IMG_READ_ONLY, "grafika tylko do odczytu");
        codes.Add(PosnetErrorCode.ERR_IMG_SIZE_OVERRANGE, "niepoprawny rozmiar grafiki");
        codes.Add(PosnetErrorCode.ERR_IMG_OUT_OF_MEMORY, "Przekroczony rozmiar pamięci przeznaczony na grafikę.");
        codes.Add(PosnetErrorCode.ERR_IMG_EC, "błąd zapisu grafiki na kopię elektroniczną");
        codes.Add(PosnetErrorCode.ERR_IMG_FLASH_OPERATION, "błąd zapisu grafiki");
        codes.Add(PosnetErrorCode.ERR_IMG_EC_LEVEL, "poziom drukowalności grafik z kopii poza zakresem");
        // Last entry. A new PosnetErrorCode member gets its description through a line like these;
        // without one, GetErrorDescription throws KeyNotFoundException for that code.
        codes.Add(PosnetErrorCode.ERR_IMG_DATA_SIZE, "niepoprawny rozmiar danych");
    }
}
