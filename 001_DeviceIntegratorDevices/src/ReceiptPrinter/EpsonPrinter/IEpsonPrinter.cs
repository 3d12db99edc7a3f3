namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter;

/// <summary>
/// A receipt printer printing through the Windows print spooler.
/// </summary>
public interface IEpsonPrinter : IReceiptPrinter
{
}
