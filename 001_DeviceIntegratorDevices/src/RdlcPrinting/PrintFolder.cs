// Stands in for the RDLC report renderer and the Windows print spooler: a report is not rendered
// but written, with its data, as a JSON document; a print lands as such a file in the print folder.
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.RdlcPrinting;

public class PrintFolder
{
    private const string PrintFolderVariable = "DEVICE_INTEGRATOR_PRINT_FOLDER";

    public PrintFolder(string folder)
    {
        if (string.IsNullOrWhiteSpace(folder))
            folder = Environment.GetEnvironmentVariable(PrintFolderVariable);
        if (string.IsNullOrWhiteSpace(folder))
            folder = Path.Combine(Path.GetTempPath(), "DeviceIntegratorPrints");
        Folder = folder;
    }

    public string Folder { get; }

    /// <summary>
    /// The report "rendered": its template's name and the data of each data set.
    /// </summary>
    public byte[] Render(string reportName, IReadOnlyDictionary<string, object> data, string printerName = null, short copies = 1)
    {
        var document = new { Report = reportName, Printer = printerName, Copies = copies, Data = data };
        return System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(document, Formatting.Indented));
    }

    /// <summary>
    /// Hands the report to the spooler (here: a JSON file named after the printer); returns the file.
    /// </summary>
    public string Print(string printerName, string reportName, IReadOnlyDictionary<string, object> data, short copies)
    {
        Directory.CreateDirectory(Folder);
        var invalid = Path.GetInvalidFileNameChars();
        var printer = new string((printerName ?? string.Empty).Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        var file = Path.Combine(Folder, $"{printer}-{DateTime.Now:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.json");
        File.WriteAllBytes(file, Render(reportName, data, printerName, copies));
        return file;
    }
}
