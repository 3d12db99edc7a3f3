/*
 * Two-value outcome of a signal command: success or failure.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command.Mifare
{
    public enum SignalResult
    {
        Success,
        Failed
    }
}
