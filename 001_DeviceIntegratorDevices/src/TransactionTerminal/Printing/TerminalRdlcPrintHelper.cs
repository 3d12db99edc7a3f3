using System.IO;
using DeviceIntegrator.Devices.RdlcPrinting;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.Printing;

/// <summary>
/// Prints a terminal's confirmations and end-of-day reports from their RDLC templates on the
/// configured printer, and files copies under the archive directory of the print folder.
/// </summary>
public class TerminalRdlcPrintHelper
{
    private const string NonFiscalConfirmationRdlcFileName = "NonFiscalConfirmation.rdlc";
    private const string EndDayReportRdlcFileName = "EndDayReport.rdlc";

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly TerminalPrintHelper.ConfigurationDto _configuration;
    private readonly IRdlcFileManager _rdlcFileManager;
    private readonly IRdlcPrintManager _rdlcPrintManager;

    /// <summary>
    /// The data bound to the report's data sets, by data set name, and the actions that get the
    /// rendered report after it is printed.
    /// </summary>
    public class PrintDto
    {
        public Dictionary<string, ReportBinding> DataSources { get; set; } = new();
        public List<Action<MemoryStream>> AfterPrintExtensions { get; } = new();
    }

    public TerminalRdlcPrintHelper(TerminalPrintHelper.ConfigurationDto configuration,
        IRdlcFileManager rdlcFileManager, IRdlcPrintManager rdlcPrintManager)
    {
        _configuration = configuration;
        _rdlcFileManager = rdlcFileManager;
        _rdlcPrintManager = rdlcPrintManager;
    }

    public ReportInfo PrintNonFiscalConfirmationRdlc(PrintDto printDto) => Print(NonFiscalConfirmationRdlcFileName, printDto);

    public ReportInfo PrintEndDayReportRdlc(PrintDto printDto) => Print(EndDayReportRdlcFileName, printDto);

    /// <summary>
    /// Files the report as fileName in the archive directory, which is created when missing.
    /// </summary>
    public void PrintToFile(ReportInfo reportInfo, string fileName)
    {
        var directory = Path.Combine(new PrintFolder(null).Folder, _configuration.ArchiveDirectoryName);
        Directory.CreateDirectory(directory);
        _rdlcPrintManager.PrintToPdfFile(reportInfo, Path.Combine(directory, fileName));
    }

    /// <summary>
    /// Each after-print extension gets its own rendering of the report, so one that disposes its
    /// stream does not affect the next.
    /// </summary>
    private ReportInfo Print(string rdlcFileName, PrintDto printDto)
    {
        var reportInfo = new ReportInfo { Path = _rdlcFileManager.GetRdlcFileFullPath(rdlcFileName) };
        foreach (var dataSource in printDto.DataSources)
            reportInfo.DataSources[dataSource.Key] = dataSource.Value;

        Logger.Debug("Printing {0} on {1}", rdlcFileName, _configuration.PrinterName);
        _rdlcPrintManager.Print(_configuration.PrinterName, reportInfo, PageSetup.ReceiptConfig);

        foreach (var extension in printDto.AfterPrintExtensions)
            extension(_rdlcPrintManager.PrintToStream(reportInfo));

        return reportInfo;
    }
}
