/*
 * One card scan policy: an ordering key, a usability test, and conversion into a notification.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;

namespace DeviceIntegrator.Devices.BarcodeReader.Policy;

public interface ICardScanPolicy
{
    short CheckOrder { get; }

    Result<bool> CanBeUsed(string input);
    Result<CardScanNotification> Use(string input);
}
