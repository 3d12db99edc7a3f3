/*
 * Creates a wrapped SDK scanner manager bound to a new SimpleSyncObject, so each manager gets its
 * own lock.
 */
using Xperix;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.Suprema.BioMini
{
    [DependencyAttribute]
    public sealed class UFScannerManagerFactory : IUFScannerManagerFactory
    {
        public IUFScannerManager Create() => new UFScannerManagerWrapper(new UFScannerManager(new SimpleSyncObject()));
    }
}
