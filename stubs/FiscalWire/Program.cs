// Stand-in for the FiscalWire program in resident mode, which FiscalWireDatecsRomaniaPrinter finds by its
// process name (fiscalwire) and talks to through files. It takes the commands file the driver writes
// (one "<cmd>,<mode>,______,_,__;<fields>" line per command), runs each on a fiscal printer it keeps in
// memory and writes the answer file "<commands>__<yyyy-MM-dd>__<HH-mm-ss>.txt" in the answer folder, one
// "<cmd>,<mode>,<serial>,<index>,Ok|Er|No" line per command; a receipt it closes also gets
// "<commands>.nrb" there ("ResultCode = 0|Nr = <receipt number>|<commands file>|<Y_M_D_h_m_s>").
//   fiscalwire --commands <folder>/commands.inp --answers <folder> [--serial DT0001]
using System.Text;
using FiscalWire;

var options = new Dictionary<string, string>();
for (var i = 0; i + 1 < args.Length; i += 2)
    options[args[i].TrimStart('-')] = args[i + 1];
var commands = Path.GetFullPath(options.GetValueOrDefault("commands", "commands.inp"));
var answers = Path.GetFullPath(options.GetValueOrDefault("answers", "."));
var printer = new FiscalPrinter(options.GetValueOrDefault("serial", "DT0001"));
Directory.CreateDirectory(answers);
Console.WriteLine($"FiscalWire stand-in: commands {commands}, answers in {answers}, printer {printer.Serial}");

while (true)
{
    Thread.Sleep(200);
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
        continue;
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
    File.WriteAllText(Path.Combine(answers, $"{name}__{now:yyyy-MM-dd}__{now:HH-mm-ss}.txt"), answer.ToString());
    Console.WriteLine($"{lines.Length} command(s) run, receipt {closed ?? "none"} closed");
}
