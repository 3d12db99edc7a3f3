// Stand-in for chd_fdrv, the resident CHD fiscal driver (CHDLatvia protocol) that ChdPrinter hands its
// commands to. It watches its folder for command_<timestamp>.txt, runs the file's lines on a fiscal
// printer it keeps in memory and answers in result_<timestamp>.<ext>, named after ResultFileName in
// chd_fdrv.ini there, with "key = value" lines (ResultCode, ErrorCode, Message, LastReceiptNo,
// CurrentReceiptNo, Subtotal). Lines it runs:
//   SALE: DEPTNR = <1-5>; PRICE = <p>; QNTY = <q>; NAME = "<name>"    TENDER: NAME = <name>; AMOUNT = <a>
//   REPORT: TYPE = X|Z    OPEN_DRAWER
// A line it cannot read refuses the whole file (ResultCode 1, ErrorCode 1: input file syntax error); a
// tender before any sale is ErrorCode 107 (receipt not started), a receipt paid short 106 (not finished),
// both with ResultCode 101. A receipt paid in full is printed under the next receipt number.
//   chd_fdrv [--folder <CHDPRINTER Exec path>]   (default: the folder it is in)
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

var folder = args.Length > 1 && args[0] == "--folder" ? Path.GetFullPath(args[1]) : AppContext.BaseDirectory;
var receiptNumber = 0;
Console.WriteLine($"chd_fdrv stand-in in {folder}");

while (true)
{
    Thread.Sleep(200);
    var ini = File.ReadAllLines(Path.Combine(folder, "chd_fdrv.ini")).Select(l => l.Split('=', 2))
        .Where(p => p.Length == 2).ToDictionary(p => p[0].Trim(), p => p[1].Trim());
    var result = ini.GetValueOrDefault("ResultFileName", "result.tmp").Split('.');
    foreach (var command in Directory.GetFiles(folder, "command_*.txt").Order())
    {
        var answer = Path.Combine(folder, Path.GetFileNameWithoutExtension(command).Replace("command", result[0]) + "." + result[1]);
        if (File.Exists(answer))
            continue;
        string[] lines;
        try
        {
            // Taken once the driver has written it.
            using var reader = new StreamReader(new FileStream(command, FileMode.Open, FileAccess.Read, FileShare.None));
            lines = reader.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }
        catch (IOException)
        {
            continue;
        }
        File.WriteAllText(answer, Run(lines));
        Console.WriteLine($"{Path.GetFileName(command)} answered in {Path.GetFileName(answer)}");
    }
}

string Run(string[] lines)
{
    var commands = lines.Select(Parse).ToList();
    int resultCode = 0, errorCode = 0;
    decimal? total = null;
    decimal paid = 0;
    if (commands.Any(c => c == null))
        (resultCode, errorCode) = (1, 1);
    else
    {
        foreach (var (name, fields) in commands.Select(c => c.Value))
        {
            if (name == "SALE" && fields.TryGetValue("DEPTNR", out var dept) && dept is "1" or "2" or "3" or "4" or "5"
                && Amount(fields, "PRICE", out var price) && Amount(fields, "QNTY", out var quantity) && quantity > 0
                && fields.TryGetValue("NAME", out var item) && Regex.IsMatch(item, "^\".+\"$"))
                total = (total ?? 0) + Math.Round(price * quantity, 2, MidpointRounding.AwayFromZero);
            else if (name == "TENDER" && fields.ContainsKey("NAME") && Amount(fields, "AMOUNT", out var amount))
            {
                if (total == null)
                {
                    (resultCode, errorCode) = (101, 107);
                    break;
                }
                paid += amount;
            }
            else if (!(name == "REPORT" && fields.GetValueOrDefault("TYPE") is "X" or "Z" || name == "OPEN_DRAWER" && fields.Count == 0))
            {
                (resultCode, errorCode) = (1, 1);
                break;
            }
        }
        if (errorCode == 0 && total != null && paid < total)
            (resultCode, errorCode) = (101, 106);
    }

    var text = new StringBuilder("[CHD_FDRV]\r\n")
        .Append($"ResultCode = {resultCode}\r\nErrorCode = {errorCode}\r\nMessage = {(errorCode == 0 ? "OK" : "ERROR")}\r\n")
        .Append($"LastReceiptNo = {receiptNumber:D6}\r\n");
    if (errorCode == 0 && total != null)
        text.Append($"CurrentReceiptNo = {++receiptNumber:D6}\r\n");
    return text.Append(string.Create(CultureInfo.InvariantCulture, $"Subtotal = {total ?? 0:0.00}\r\n")).ToString();
}

// "NAME: KEY = value; KEY = value", or a bare NAME; null for a line that is neither.
static (string Name, Dictionary<string, string> Fields)? Parse(string line)
{
    var parts = line.Split(':', 2);
    var fields = new Dictionary<string, string>();
    foreach (var field in parts.Length > 1 ? parts[1].Split(';') : Array.Empty<string>())
    {
        var pair = field.Split('=', 2);
        if (pair.Length != 2 || pair[0].Trim().Length == 0)
            return null;
        fields[pair[0].Trim()] = pair[1].Trim();
    }
    return Regex.IsMatch(parts[0].Trim(), "^[A-Z_]+$") ? (parts[0].Trim(), fields) : null;
}

static bool Amount(Dictionary<string, string> fields, string key, out decimal value)
{
    value = 0;
    return fields.TryGetValue(key, out var text) && decimal.TryParse(text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value);
}
