/*
 * Two status values: 32 for Online and 33 for Offline.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    public enum ITUStatusInfo
    {
        Online = 32, // 0x00000020
        Offline = 33, // 0x00000021
    }
}
