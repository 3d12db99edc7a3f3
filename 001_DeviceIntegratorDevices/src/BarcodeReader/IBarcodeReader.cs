using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Devices.BarcodeReader;

/// <summary>
/// A barcode or magnetic-stripe reader, selected by the IBarcodeReader key; it pushes what it reads to the clients itself.
/// </summary>
public interface IBarcodeReader : IDevice
{
}
