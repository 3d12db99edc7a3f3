namespace DeviceIntegrator.Devices.BarcodeReader.Policy.Magtek;

/// <summary>
/// Policy for payment card stripe data read by a MagTek reader.
/// </summary>
public interface IMagtekPaymentCardScanPolicy : ICardScanPolicy<CreditCardScanNotification>
{
}
