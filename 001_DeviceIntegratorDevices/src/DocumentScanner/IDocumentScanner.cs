/*
 * Document scanner device with one scan call that takes an untyped caller.
 */
using DeviceIntegrator.Infrastructure.Devices;

namespace DeviceIntegrator.Devices.DocumentScanner;

public interface IDocumentScanner : IDevice
{
    void ScanDocument(object caller);
}
