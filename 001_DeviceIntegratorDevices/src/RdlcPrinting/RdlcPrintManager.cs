/*
 * Turns a ReportInfo into a JSON document through PrintFolder, which it either files in the
 * configured print folder as a print, writes to a given file, or returns in a memory stream. Each
 * call builds a new PrintFolder from the PrintFolder setting, so nothing is kept between calls,
 * and every path takes its data from GetData.
 */
using System.IO;
using System.Linq;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Devices.RdlcPrinting;

/// <summary>
/// Prints reports through the report renderer and print spooler stand-in (PrintFolder), in the
/// folder the settings name.
/// </summary>
[Dependency]
public class RdlcPrintManager : IRdlcPrintManager
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IRdlcPrintSettings _settings;

    public RdlcPrintManager(IRdlcPrintSettings settings)
    {
        _settings = settings;
    }

    public void Print(string printerName, ReportInfo reportInfo, PageSetup setup, short copies = 1)
    {
        var file = new PrintFolder(_settings.PrintFolder).Print(printerName, Path.GetFileName(reportInfo.Path), GetData(reportInfo), copies);
        Logger.Info("Report {0} printed on {1} ({2} copies) to {3}", reportInfo.Path, printerName, copies, file);
    }

    /// <summary>
    /// An empty document, which makes a printer with a drawer attached open it.
    /// </summary>
    public void PrintBlank(string printerName)
    {
        // This still writes one JSON file named after the printer, with a null Report and empty
        // Data.
        new PrintFolder(_settings.PrintFolder).Print(printerName, null, new Dictionary<string, object>(), 1);
    }

    public void PrintToPdfFile(ReportInfo reportInfo, string filename)
    {
        // The file gets the JSON bytes Render returns, with Printer null and Copies 1 from
        // Render's defaults.
        File.WriteAllBytes(filename, Render(reportInfo));
    }

    public MemoryStream PrintToStream(ReportInfo reportInfo)
    {
        return new MemoryStream(Render(reportInfo));
    }

    private byte[] Render(ReportInfo reportInfo)
    {
        return new PrintFolder(_settings.PrintFolder).Render(Path.GetFileName(reportInfo.Path), GetData(reportInfo));
    }

    private static IReadOnlyDictionary<string, object> GetData(ReportInfo reportInfo)
    {
        // Only each binding's Data is kept, keyed by data set name; the binding's Name is dropped.
        return reportInfo.DataSources.ToDictionary(x => x.Key, x => x.Value.Data);
    }
}
