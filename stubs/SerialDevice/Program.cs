// Stand-in for a serial-port device (Benefit card reader, barcode reader, …): opens a pseudo-terminal,
// prints the slave path for the station's port setting, carries the bytes it is told to send, and
// prints what the station sends back.
using System.Globalization;
using System.Text;
using SerialDevice;

using var terminal = new PseudoTerminal();
Console.WriteLine($"slave {terminal.SlavePath}");
// --link <path>: a symbolic link to the slave under the name the station opens (e.g. COM5 in its folder).
var link = Array.IndexOf(args, "--link") is var i and >= 0 && i + 1 < args.Length ? args[i + 1] : null;
if (link != null)
{
    File.Delete(link);
    File.CreateSymbolicLink(link, terminal.SlavePath);
    Console.WriteLine($"link {Path.GetFullPath(link)} -> {terminal.SlavePath}");
}

var reading = new Thread(() =>
{
    byte[] received;
    while ((received = terminal.Read()).Length > 0)
        Console.WriteLine($"<- {Convert.ToHexString(received)}");
}) { IsBackground = true };
reading.Start();

// stdin: hex <bytes> | text <text with \r \n \t \xHH> | benefit <card;name;date;service;tid;serial> | quit
string line;
while ((line = Console.ReadLine()) != null)
{
    var space = line.IndexOf(' ');
    var command = space < 0 ? line.Trim() : line[..space];
    var argument = space < 0 ? "" : line[(space + 1)..];
    try
    {
        byte[] bytes = command switch
        {
            "hex" => Convert.FromHexString(argument.Replace(" ", "")),
            "text" => Unescape(argument),
            "benefit" => BenefitFrame.Build(argument),
            "quit" => null,
            _ => throw new FormatException("commands: hex <bytes> | text <text> | benefit <card;name;date;service;tid;serial> | quit")
        };
        if (bytes == null)
            break;
        terminal.Write(bytes);
        Console.WriteLine($"-> {Convert.ToHexString(bytes)}");
    }
    catch (Exception e) when (e is FormatException or ArgumentException or IOException)
    {
        Console.WriteLine(e.Message);
    }
}
if (link != null)
    File.Delete(link);

static byte[] Unescape(string text)
{
    var bytes = new List<byte>();
    for (var k = 0; k < text.Length; k++)
    {
        if (text[k] != '\\' || k + 1 >= text.Length)
        {
            bytes.AddRange(Encoding.Latin1.GetBytes(text[k].ToString()));
            continue;
        }
        var c = text[++k];
        switch (c)
        {
            case 'r': bytes.Add(0x0D); break;
            case 'n': bytes.Add(0x0A); break;
            case 't': bytes.Add(0x09); break;
            case 'x' when k + 2 < text.Length:
                bytes.Add(byte.Parse(text.AsSpan(k + 1, 2), NumberStyles.HexNumber));
                k += 2;
                break;
            default: bytes.Add((byte)c); break;
        }
    }
    return bytes.ToArray();
}
