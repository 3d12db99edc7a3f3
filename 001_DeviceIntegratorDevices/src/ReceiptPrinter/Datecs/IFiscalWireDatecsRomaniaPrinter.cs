namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs;

/// <summary>
/// The Datecs printer driven through the FiscalWire program.
/// </summary>
public interface IFiscalWireDatecsRomaniaPrinter : IReceiptPrinter
{
}
