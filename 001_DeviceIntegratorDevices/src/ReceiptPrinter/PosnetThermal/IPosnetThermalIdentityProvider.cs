namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal;

/// <summary>
/// Adds no members to IPrinterIdentityProvider. It is a distinct type for Posnet Thermal.
/// </summary>
public interface IPosnetThermalIdentityProvider : IPrinterIdentityProvider
{
}
