namespace DeviceIntegrator.Devices.TransactionTerminal.Printing.NewPrinting;

/// <summary>
/// Plain text from a terminal (a receipt or a report) to print on the printer whose name is stored
/// under the settings key SettingsPrinterKey.
/// </summary>
public sealed class PrintTextCommand
{
    public PrintTextCommand(string text, string settingsPrinterKey)
    {
        Text = text;
        SettingsPrinterKey = settingsPrinterKey;
    }

    public string Text { get; }
    public string SettingsPrinterKey { get; }
}
