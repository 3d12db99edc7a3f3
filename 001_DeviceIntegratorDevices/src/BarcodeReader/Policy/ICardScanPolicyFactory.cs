/*
 * Chooses a card scan policy for an input string, wrapped in IOptional.
 */
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.BarcodeReader.Policy;

public interface ICardScanPolicyFactory
{
    IOptional<ICardScanPolicy> Create(string input);
}
