namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal;

/// <summary>
/// Adds no members to IReportProvider. It is a distinct type for Posnet Thermal.
/// </summary>
public interface IPosnetThermalReportProvider : IReportProvider
{
}
