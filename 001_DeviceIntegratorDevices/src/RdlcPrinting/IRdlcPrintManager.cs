/*
 * Renders a report to a named printer, a blank print, a PDF file or a memory stream.
 */
namespace DeviceIntegrator.Devices.RdlcPrinting;

/// <summary>
/// التقرير
/// </summary>
public interface IRdlcPrintManager
{
    void Print(string printerName, ReportInfo reportInfo, PageSetup setup, short copies = 1);
    void PrintBlank(string printerName);
    void PrintToPdfFile(ReportInfo reportInfo, string filename);
    MemoryStream PrintToStream(ReportInfo reportInfo);
}
