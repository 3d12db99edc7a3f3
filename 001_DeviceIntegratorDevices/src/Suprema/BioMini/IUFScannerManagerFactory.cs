/*
 * Creates scanner manager instances through a single parameterless method.
 */
namespace DeviceIntegrator.Devices.Suprema.BioMini
{
    public interface IUFScannerManagerFactory
    {
        IUFScannerManager Create();
    }
}
