using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Devices.BarcodeReader;

/// <summary>
/// A reader that types into the keyboard and is read through the magnetic card utility helper.
/// </summary>
public interface IKeyboardReader : IDevice
{
}
