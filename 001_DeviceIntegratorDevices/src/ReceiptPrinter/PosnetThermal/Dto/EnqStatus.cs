/*
 * A two-value status: Ok = 0 and Error = 1, numbered implicitly.
 */
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.ReceiptPrinter.PosnetThermal.Dto
{
    public enum EnqStatus
    {
        Ok,
        Error
    }
}
