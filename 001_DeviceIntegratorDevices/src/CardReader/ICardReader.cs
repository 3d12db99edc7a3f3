using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Devices.CardReader;

/// <summary>
/// Base interface for all card readers
/// </summary>
public interface ICardReader : IDevice, IDisposable
{
    /// <summary>
    /// The flag tells the reader whether the scan succeeded, so it can give matching feedback.
    /// </summary>
    void DoOnCardScan(bool isSuccess);
}
