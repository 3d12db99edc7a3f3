/*
 * Validates a framed reply and hands it to a subclass that builds the typed result. Parse stores
 * the bytes in the static _frame, checks the start byte, parent id, ACK/NAK byte, trailing ETX and
 * XOR checksum, then calls FormatResponse. Subclasses read _frame through the protected helpers
 * for success, error code, lengths and data text. Each check is a FluentAssertions assertion that
 * throws on mismatch. Any exception inside Parse, including one raised in FormatResponse, is
 * rethrown wrapped in one parse error. Because _frame is static, every parser instance and
 * subclass reads the frame stored by the most recent Parse call.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using DeviceIntegrator.Devices.Extensions;
using DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Builders;
using FluentAssertions;

namespace DeviceIntegrator.Devices.TransactionTerminal.MonerisUX301.Communication.Parsers;

public abstract class MonerisBaseParser : IMonerisParser
{
    /// <summary>
    /// Byte offsets within a reply frame. Subclasses check byte 4 for the class id and byte 6, just
    /// after APPID_POSITION, for the API id.
    /// </summary>
    protected const int STX_POSITION = 0;
    protected const int LENGTH_POSITION = 1;
    protected const int PARENTID_POSITION = 3;
    protected const int CLASSID_POSITION = 4;
    protected const int APPID_POSITION = 5;
    protected const int ACK_NAK_POSITION = 7;
    protected const int DATA_POSITION = 8;
    /// <summary>
    /// Written at the start of Parse; every helper below reads from it rather than taking the frame
    /// as an argument.
    /// </summary>
    protected static List<byte> _frame;

    /// <summary>
    /// Keys are the decimal strings that GetErrorCode produces from a NAK reply.
    /// GetMessageFromErrorCode returns "Unknown error" for any code not listed here.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string> ErrorCodesAndDescriptions =
        new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "61001", "Incorrect parameters. The parameters supplied to the function are incorrect." },
            { "61003", "Timeout. The API function timed out waiting for the operation to complete." },
            { "61004", "Unknown function. The PINPad did not recognise the command." },
            { "61005", "Ux100 ARS (Anti-Removal Switch) tamper detected." },
            { "61006", "UX301 ARS (Anti-Removal Switch) tamper detected." },
            { "61054", "E2EE failed due missing third party key." },
            { "61055", "RSA key length is wrong." },
            { "61056", "RSA key error." },
            { "61057", "RSA calculation error." },
            { "61058", "Session key is not loaded." },
            { "61059", "DUKPT’s IPPK and KSN are not loaded." },
            { "61060", "UX301 busy. The UX301 is busy processing another host request." },
            { "61061", "Card Read Error. An error occurred reading the MCR." },
            { "61064", "KEK Key not loaded." },
            { "61065", "LCD font is not selected." },
            { "61066", "PINPad not online. Factory-initialisation has not been completed." },
            { "61067", "Operation aborted by user." },
            { "61068", "The entered PIN is too short. For future use." },
            { "61069", "LCD position is out of range for the current LCD type." },
            { "61070", "No card. There is no smartcard in the SCT." },
            { "61071", "Bad read from the smart card." },
            { "61072", "Card Read error. An EEPROM read error occurred on the smartcard or SctReset has not been executed." },
            { "61073", "Card Write error. An EEPROM write error occurred on the smartcard or SctReset has not been executed." },
            { "61074", "Sync card access error." },
            { "61075", "PIN or data entry terminated by pressing CORR key with no PIN data entered. For future use." },
            { "61080", "PINPad busy.Remove card, the PINPad is busy processing another request." },
            { "61101", "LED colour is not supported." },
            { "61102", "Bad parameters in command (exceeded data packet size of 1000 bytes)." },
            { "61103", "Insufficient memory." },
            { "61104", "Not enough memory to load prompt." },
            { "61105", "Low level error, possibly bad parameters." },
            { "61106", "Device not supported." },
            { "61107", "Signature of secure prompt or secure hash of RSA incorrect." },
            { "61108", "Access to specified record or key not allowed." },
            { "61109", "Secure prompt has to be displayed for this command." },
            { "61110", "Non-system font is required." },
            { "61111", "Key management scheme is not selected." },
            { "61201", "EMV kernel busy" },
            { "61202", "EMV library has not been initialized at power-up." },
            { "61203", "The function has been passed invalid arguments like NULL pointers." },
            { "61204", "EMV invalid operation." },
            { "61205", "Initialization has already been performed, so no action has been taken by the function. This error is non-critical and provided for information only." },
            { "61206", "EMV general error" },
            { "61207", "The requested function or mode of operation is not supported by this version of the EMV library." },
            { "61208", "EMV kernel not ready" },
            { "61209", "The requested tag ID is not found in the current tag definition list." },
            { "61210", "Invalid command received by the EMV library." },
            { "61211", "Function called with an invalid handle." },
            { "61212", "EMV library is not fully configured, or the requested configuration data is missing." },
            { "61213", "No resource (usually memory) to execute the function." },
            { "61214", "Invalid EMV configuration data." },
            { "61215", "Card error occurred during a transaction." },
            { "61216", "Invalid CA Public Key" },
            { "61217", "Expired CA Public Key" },
            { "61221", "Card application blocked. For future use." },
            { "61222", "Card blocked." },
            { "61223", "Card removed. For future use." },
            { "61224", "Card faulty." },
            { "61225", "Wrong card. For future use" },
            { "61226", "Bad card data." },
            { "61227", "Missing card data." },
            { "61228", "Bad terminal data." },
            { "61229", "Incorrect response." },
            { "61230", "Invalid usage of application." },
            { "61231", "Card driver error." },
            { "61300", "Invalid date or time passed in PpRtcSetDateTime." },
            { "61301", "Account balance did not verify." },
            { "61302", "Card reader authentication errors" },
            { "61304", "IP connectivity error" },
            { "61305", "IP transmission error" },
            { "61306", "Initialization required" },
            { "61307", "SAF is empty" },
            { "61308", "SAF processing is disabled" },
            { "61309", "Invalid amount error" },
            { "61310", "Clear Pre-Auth error" },
            { "61311", "Invalid condition (e.g. repeated sending of PpPosCancel)" },
            { "61316", "Missing or bad CA (Certificate Authority) record. Initialisation is required." },
            { "61350", "Terminal ID not set" },
            { "61351", "PED ID not set" },
            { "61352", "Merchant ID not set" },
            { "61353", "SPDH URL not set" },
            { "61400", "SAF pending warning" },
            { "61420", "TMS connectivity error" },
            { "61421", "TMS MAC error" },
            { "61422", "TMS parameters parsing errors" }
        };

    protected abstract MonerisUxResponse FormatResponse();

    public MonerisUxResponse Parse(List<byte> response)
    {
        // Stored before validation so that FormatResponse and the helpers can read the frame.
        _frame = response;

        try
        {
            // If the frame has eight or fewer bytes, these index reads throw, and the catch below
            // wraps that exception the same way as a failed assertion.
            _frame[STX_POSITION].Should().Be(MonerisFrame.STX);
            _frame[PARENTID_POSITION].Should().Be(MonerisConstants.PID);
            _frame[ACK_NAK_POSITION].Should().BeOneOf([MonerisFrame.ACK, MonerisFrame.NAK]);

            // The last two bytes are ETX and the checksum. For example, a 12-byte frame has ETX at
            // index 10 and the checksum at index 11.
            var etxPosition = _frame.Count - 2;

            _frame[etxPosition].Should().Be(MonerisFrame.ETX);

            // XOR of every byte after the start byte, up to but not including ETX.
            // Skip(1).Take(etxPosition - 1) covers indices 1 to 9 in the 12-byte example.
            var lrcResult = _frame.Skip(1).Take(etxPosition - 1).Xor();
            _frame[etxPosition + 1].Should().Be(lrcResult);

            return FormatResponse();
        }
        catch (Exception ex)
        {
            // The original exception, such as an assertion message or index error, is kept as the
            // inner exception.
            throw new Exception("Error parsing Moneris UX301 response", ex);
        }
    }

    protected bool IsSuccess()
    {
        // ACK alone counts as success here; subclasses may combine it with their own payload
        // checks.
        return _frame[ACK_NAK_POSITION] == MonerisFrame.ACK;
    }

    protected string GetErrorCode()
    {
        // Only a NAK carries an error code. An ACK yields null, which later gives a null message.
        if (_frame[ACK_NAK_POSITION] != MonerisFrame.NAK)
        {
            return null;
        }

        // The two bytes at DATA_POSITION are turned into an int and then into a decimal string.
        // For example, a value of 61060 becomes "61060", which maps to the busy message.
        return _frame.Skip(DATA_POSITION).Take(2).ToInt().ToString();
    }

    protected int GetLength(int position)
    {
        // Reads a two-byte length starting at the given index.
        return _frame.Skip(position).Take(2).ToInt();
    }

    protected string GetDataAsString()
    {
        // Frame length minus five, the number of bytes at positions 3 to 7 that sit before
        // DATA_POSITION. For example, a length of 20 reads 15 bytes starting at index 8.
        var dataLength = GetLength(LENGTH_POSITION) - 5;
        
        return _frame.Skip(DATA_POSITION).Take(dataLength).AsString();
    }

    protected string GetMessageFromErrorCode(string errorCode)
    {
        // An ACK reply passes null here, so it gets no message at all rather than "Unknown error".
        if (string.IsNullOrEmpty(errorCode))
        {
            return null;
        }

        return ErrorCodesAndDescriptions.TryGetValue(errorCode, out var message) ? message : "Unknown error";
    }
}
