/*
 * Builds and exchanges tab-separated Posnet frames over a serial port. PosnetCommand assembles
 * STX, the command name and parameters, a "@nnnn" sequence id, "#" with a four-hex-digit CRC and
 * ETX, and registers itself in a static id-to-command map. Send writes that frame; Read parses
 * replies, turning "?code" fields into exceptions and storing the fields of a reply tagged "@id"
 * as the matching command's Response. Crc16Ccitt supplies the checksum.
 */
using System.Text;
using DeviceIntegrator.Infrastructure.SerialPort;
using NLog;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal;

public static class PosnetCommandHelper
{
    private static Logger Log = LogManager.GetCurrentClassLogger();

    public static void Send(ISerialPort serial, PosnetCommand cmd)
    {
        // With a closed port nothing is written and no error is raised.
        if (serial.IsOpen)
        {
            byte[] cmdBytes = cmd.GetCommand();
            serial.Write(cmdBytes, 0, cmdBytes.Length);
        }
    }

    public static void Read(ISerialPort serial)
    {
        if (!serial.IsOpen)
        {
            return;
        }

        // The pause lets the printer answer first; only what a single Read of up to 1024 bytes
        // returns is parsed.
        Thread.Sleep(100);
        var buffer = new byte[1024];
        try
        {
            serial.Read(buffer, 0, 1024);

            // Despite its name, the list holds positions of ETX (0x03) bytes, each ending one
            // reply frame.
            var stx = new List<int>();
            for (var i = 0; i < buffer.Length; i++)
            {
                if (buffer[i] == 0x03)
                {
                    stx.Add(i);
                }
            }

            // Frame text starts at index 1, after the leading STX; after an ETX at i the next text
            // starts at i + 2. E.g. ETX at 12 gives bytes 1..11, and the next frame starts at 14.
            var stxIndex = 1;
            foreach (var i in stx)
            {
                if (i - stxIndex <= 0)
                {
                    continue;
                }

                var bytes = new byte[i - stxIndex];
                for (int k = stxIndex; k < i; k++)
                {
                    bytes[k - stxIndex] = buffer[k];
                }

                stxIndex = i + 2;
                var answer = new ASCIIEncoding().GetString(bytes).Split('\t');

                foreach (var ans in answer)
                {
                    switch (ans[0])
                    {
                        // "?7" becomes an exception carrying the description for error code 7; the
                        // general catch below logs the raw buffer and rethrows it.
                        case '?':
                        {
                            throw new Exception(new PosnetErrorDescription().GetErrorDescription(int.Parse(ans.Substring(1))));
                        }
                        // The whole tab-split field array, not just this field, becomes the
                        // command's Response.
                        case '@':
                        {
                            var c = PosnetCommand.GetCommandById(int.Parse(ans.Substring(1)));
                            if (c != null)
                            {
                                c.Response = answer;
                            }

                            break;
                        }
                    }
                }
            }
        }
        catch (TimeoutException)
        {
            Log.Error("POSNET: Timeout exception. Nie udało się nawiązać połączenia z drukarką.");
            throw;
        }
        catch (Exception)
        {
            var response = new ASCIIEncoding().GetString(buffer);
            Log.Error("POSNET: odpowiedź z drukarki: " + response);
            throw;
        }
    }
}

public class PosnetCommand
{
    private readonly string command;
    private readonly List<string> parameters;
    private readonly int id;
    static private Dictionary<int, PosnetCommand> commands;

    static int nextCommand = 1;

    private string[] _response;
        
    public string[] Response
    {
        get
        {
            return _response;
        }
        set
        {
            _response = value;
        }
    }

    public static PosnetCommand GetCommandById(int key)
    {
        return commands[key];
    }

    /// <summary>
    /// Ids run 1..9999 and then wrap to 1, so a later command overwrites the map entry that held
    /// the same id.
    /// </summary>
    public PosnetCommand(string command)
    {
        this.command = command;
        parameters = new List<string>();

        GetCommands()[nextCommand] = this;
        id = nextCommand;
        nextCommand++;
        if (nextCommand == 10000)
        {
            nextCommand = 1;
        }
    }

    public void AddParam(string parameterName, string parameterValue)
    {
        parameters.Add(parameterName + parameterValue);
    }

    /// <res>0x02 parameters TAB @nnnn TAB CRC 0x03</res>
    public byte[] GetCommand()
    {
        var sb = new StringBuilder();
        sb.Append(command);
        if (parameters.Count > 0)
        {
            sb.Append("\t");

            foreach (var param in parameters)
            {
                sb.Append(param);
                sb.Append("\t");
            }
        }
        else
        {
            sb.Append("\t");
        }

        sb.Append("@" + string.Format("{0:0000}", id));
        sb.Append("\t");

        // The CRC below is computed on these code page 1250 bytes only, not on STX, "#" or ETX.
        var arr = Encoding.Convert(Encoding.Unicode, Encoding.GetEncoding(1250), Encoding.Unicode.GetBytes(sb.ToString()));
        // Seven extra bytes: STX, "#", four hex digits and ETX; a 10-byte body gives 17 bytes with
        // ETX at index 16.
        var bytes = new byte[arr.Length + 7];

        //STX
        bytes[0] = 0x02;

        // bytes to output array
        for (var i = 0; i < arr.Length; i++)
        {
            bytes[i + 1] = arr[i];
        }

        //ETX
        bytes[arr.Length + 6] = 0x03;

        var crc16 = new Crc16Ccitt();
        var res = crc16.ComputeChecksumBytes(arr);
        string text = "";
        // On a little-endian host res[1] is the high byte, so 0x1A2B is written as "1A2B".
        text += res[1].ToString("X2");
        text += res[0].ToString("X2");
        bytes[arr.Length + 1] = 0x23;
        bytes[arr.Length + 2] = (byte)text[0];
        bytes[arr.Length + 3] = (byte)text[1];
        bytes[arr.Length + 4] = (byte)text[2];
        bytes[arr.Length + 5] = (byte)text[3];

        return bytes;
    }

    private Dictionary<int, PosnetCommand> GetCommands()
    {
        if (commands != null)
        {
            return commands;
        }

        commands = new Dictionary<int, PosnetCommand>();
        return commands;
    }
}

/// <summary>
/// Table-driven CRC-16 with polynomial 0x1021 (4129) and initial value 0, most significant bit
/// first.
/// </summary>
class Crc16Ccitt
{
    const ushort poly = 4129;
    private readonly ushort[] table = new ushort[256];
    readonly ushort initialValue;

    public Crc16Ccitt()
    {
        initialValue = 0;

        for (var i = 0; i < table.Length; ++i)
        {
            var temp = (ushort)0;
            var a = (ushort)(i << 8);
            for (int j = 0; j < 8; ++j)
            {
                if (((temp ^ a) & 0x8000) != 0)
                {
                    temp = (ushort)((temp << 1) ^ poly);
                }
                else
                {
                    temp <<= 1;
                }

                a <<= 1;
            }

            table[i] = temp;
        }
    }

    public ushort ComputeChecksum(byte[] bytes)
    {
        var crc = initialValue;
        for (int i = 0; i < bytes.Length; ++i)
        {
            // The index is the CRC's high byte XOR the input byte; the cast keeps 16 bits. An
            // empty array returns 0.
            crc = (ushort)((crc << 8) ^ table[((crc >> 8) ^ (0xff & bytes[i]))]);
        }

        return crc;
    }

    public byte[] ComputeChecksumBytes(byte[] bytes)
    {
        return BitConverter.GetBytes(ComputeChecksum(bytes));
    }
}
