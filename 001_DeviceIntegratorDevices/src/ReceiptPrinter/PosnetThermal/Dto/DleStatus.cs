/*
 * Enumerates five status values, Ok = 0 through Unknown = 4, numbered implicitly.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto
{
    public enum DleStatus
    {
        Ok,
        EndOfPaper,
        PrinterInOfflineMode,
        DriverError,
        Unknown
    }
}
