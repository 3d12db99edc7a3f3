namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.AdditionalNonFiscal;

/// <summary>
/// The optional non-fiscal printer used beside the fiscal one.
/// </summary>
public interface IAdditionalNonFiscalReceiptPrinter : IReceiptPrinter
{
}
