using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Devices.CardReader.Benefit;

/// <summary>
/// A benefit card reader, selected by the IBenefitCardReader key; it pushes scanned cards to the clients itself.
/// </summary>
public interface IBenefitCardReader : IDevice
{
}
