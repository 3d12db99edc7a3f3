/*
 * Names the three modes that IReaderWriterLock can acquire.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter
{
    public enum LockType
    {
        Read,
        UpgradeableRead,
        Write
    }
}
