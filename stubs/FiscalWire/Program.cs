// Stand-in for the FiscalWire program, which FiscalWireDatecsRomaniaPrinter talks to through files. It takes
// the commands file the driver writes (one "<cmd>,<mode>,______,_,__;<fields>" line per command), runs each
// on a fiscal printer and writes the answer file, one "<cmd>,<mode>,<serial>,<index>,Ok|Er|No" line per
// command; a receipt it closes also gets "<commands>.nrb" in the answer folder ("ResultCode = 0|Nr = <receipt
// number>|<commands file>|<Y_M_D_h_m_s>").
// Resident mode, found by its process name (fiscalwire): the printer is kept in memory and each answer file
// is "<commands>__<yyyy-MM-dd>__<HH-mm-ss>.txt" in the answer folder.
//   fiscalwire --commands <folder>/commands.inp --answers <folder> [--serial DT0001]
// Non-resident mode, started by the driver for each exchange when no fiscalwire runs: it writes the answer
// file it is given and exits; the printer's memory is kept in fiscalwire.printer beside the commands file.
//   fiscalwire <folder>/commands.inp <answer file>
using System.Text;
using FiscalWire;

var options = new Dictionary<string, string>();
for (var i = 0; i + 1 < args.Length; i += 2)
    options[args[i].TrimStart('-')] = args[i + 1];
var nonResident = args.Length == 2 && !args[0].StartsWith("--");
var commands = Path.GetFullPath(nonResident ? args[0] : options.GetValueOrDefault("commands", "commands.inp"));
var answers = nonResident ? Path.GetDirectoryName(Path.GetFullPath(args[1])) : Path.GetFullPath(options.GetValueOrDefault("answers", "."));
var printer = new FiscalPrinter(options.GetValueOrDefault("serial", "DT0001"));
Directory.CreateDirectory(answers);
Console.WriteLine($"FiscalWire stand-in: commands {commands}, answers in {answers}, printer {printer.Serial}");
if (nonResident)
{
    var memory = Path.Combine(Path.GetDirectoryName(commands), "fiscalwire.printer");
    if (File.Exists(memory))
        printer.Memory = File.ReadAllText(memory);
    RunCommands(Path.GetFullPath(args[1]));
    File.WriteAllText(memory, printer.Memory);
    return;
}

while (true)
{
    Thread.Sleep(200);
    RunCommands(null);
}

// Runs the commands file once nobody writes it any more; the answer goes to answerFile, or else to a dated
// file in the answer folder.
void RunCommands(string answerFile)
{
    string[] lines;
    try
    {
        // The driver writes the file at once; it is taken when nobody writes it any more.
        using (var file = new FileStream(commands, FileMode.Open, FileAccess.Read, FileShare.None))
        using (var reader = new StreamReader(file))
            lines = reader.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        File.Delete(commands);
    }
    catch (IOException)
    {
        return;
    }

    var name = Path.GetFileNameWithoutExtension(commands);
    var now = DateTime.Now;
    var answer = new StringBuilder();
    string closed = null;
    for (var index = 0; index < lines.Length; index++)
    {
        var (line, receipt) = printer.Run(lines[index], index + 1);
        answer.AppendLine(line);
        closed = receipt ?? closed;
    }
    // The receipt number file comes first: the driver reads it once it has the answer.
    if (closed != null)
        File.WriteAllText(Path.Combine(answers, name + ".nrb"),
            $"ResultCode = 0|Nr = {closed}|{Path.GetFileName(commands)}|{now:yyyy_M_d_H_m_s}");
    File.WriteAllText(answerFile ?? Path.Combine(answers, $"{name}__{now:yyyy-MM-dd}__{now:HH-mm-ss}.txt"), answer.ToString());
    Console.WriteLine($"{lines.Length} command(s) run, receipt {closed ?? "none"} closed");
}
