/*
 * Test outcome values: 32 for OK and 33 for Error.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    public enum ITUTestInfo
    {
        OK = 32, // 0x00000020
        Error = 33, // 0x00000021
    }
}
