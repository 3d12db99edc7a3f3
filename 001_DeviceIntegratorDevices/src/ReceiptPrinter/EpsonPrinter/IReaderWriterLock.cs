/*
 * Hands out reader, writer or upgradeable-reader lock objects, where the upgradeable one is typed
 * RWLock instead of RWLockBase.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter
{
    public interface IReaderWriterLock
    {
        RWLockBase AcquireReaderLock();
        RWLockBase AcquireWriterLock();

        RWLock AcquireUpgradeableReaderLock();
    }
}
