using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.Printing.NewPrinting;

/// <summary>
/// Prints terminal text as one document on the selected printer.
/// </summary>
[Dependency]
public sealed class PrintTextHandler : IPrintHandler<PrintTextCommand>
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IPrinterSelector _printerSelector;

    public PrintTextHandler(IPrinterSelector printerSelector)
    {
        _printerSelector = printerSelector;
    }

    public void Handle(PrintTextCommand command)
    {
        Logger.Info("Printing terminal text on the printer set under {0}", command.SettingsPrinterKey);
        // The key names a settings entry, not the printer itself; PrinterSelector resolves it.
        var printer = _printerSelector.Current(command.SettingsPrinterKey);
        printer.Append(command.Text);
        // Append only buffers the text. Nothing reaches the printer until PrintDocument.
        printer.PrintDocument();
    }
}
