namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FP550;

/// <summary>
/// The Datecs FP-550 receipt printer.
/// </summary>
public interface IDatecsFP550Printer : IReceiptPrinter
{
}
