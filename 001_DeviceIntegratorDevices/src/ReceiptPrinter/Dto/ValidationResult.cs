/*
 * Enumerates three validation outcomes: not required, passed, or failed.
 */
namespace DeviceIntegrator.Devices.ReceiptPrinter.Dto
{
    public enum ValidationResult
    {
        NotRequired,
        Ok,
        Invalid,
    }
}
