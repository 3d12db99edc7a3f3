namespace DeviceIntegrator.Devices.ReceiptPrinter.Chd;

/// <summary>
/// The receipt printer driven through the CHD fiscal driver.
/// </summary>
public interface IChdPrinter : IReceiptPrinter
{
}
