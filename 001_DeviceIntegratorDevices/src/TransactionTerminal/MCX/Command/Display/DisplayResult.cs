/*
 * Two-value outcome of a display command: success or failure.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Command.Display
{
    public enum DisplayResult
    {
        Success,
        Failed
    }
}
