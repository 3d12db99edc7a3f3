namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonItalyPrinter;

/// <summary>
/// The Epson Italy receipt printer.
/// </summary>
public interface IEpsonItalyPrinter : IReceiptPrinter
{
}
