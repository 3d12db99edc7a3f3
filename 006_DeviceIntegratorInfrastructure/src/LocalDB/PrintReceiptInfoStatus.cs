/*
 * Receipt print outcome: Pending, Success or Error.
 */
namespace DeviceIntegrator.Infrastructure.LocalDB
{
    public enum PrintReceiptInfoStatus
    {
        Pending,

        Success,

        Error
    }
}
