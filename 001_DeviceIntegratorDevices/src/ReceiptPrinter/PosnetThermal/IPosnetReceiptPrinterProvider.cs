namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal;

/// <summary>
/// Adds no members. It gives the Posnet printer a type of its own among IReceiptPrinterProvider
/// implementations.
/// </summary>
public interface IPosnetReceiptPrinterProvider : IReceiptPrinterProvider
{
}
