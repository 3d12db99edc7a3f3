// Stands in for System.Drawing.Printing.PrinterSettings (Windows only) where the code asks for the
// default printer: the default printer is the print folder the report prints land in (PrintFolder).
namespace DeviceIntegrator.Devices.RdlcPrinting;

public class PrintFolderPrinterSettings
{
    public string PrinterName { get; set; } = "PrintFolder";

    public bool IsDefaultPrinter => true;

    public bool IsValid => true;
}
