namespace DeviceIntegrator.Devices.TransactionTerminal.Printing;

/// <summary>
/// Settings shared by the terminal print helpers.
/// </summary>
public static class TerminalPrintHelper
{
    /// <summary>
    /// The printer that receipts and reports go to, and the directory (under the print folder)
    /// where their file copies are filed.
    /// </summary>
    public class ConfigurationDto
    {
        public string PrinterName { get; set; }
        public string ArchiveDirectoryName { get; set; }
    }
}
