/*
 * Narrows the base policy so that Use returns a Result of a specific CardScanNotification subtype.
 */
using DeviceIntegrator.Infrastructure.BaseTypes;

namespace DeviceIntegrator.Devices.BarcodeReader.Policy;

public interface ICardScanPolicy<TResult> : ICardScanPolicy where TResult : CardScanNotification
{
    new Result<TResult> Use(string input);
}
