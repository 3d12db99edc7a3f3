namespace DeviceIntegrator.Devices.BarcodeReader.Policy;

/// <summary>
/// Policy for user (club) card numbers typed or scanned as plain digits.
/// </summary>
public interface IUserCardScanPolicy : ICardScanPolicy<UserCardScanNotification>
{
}
