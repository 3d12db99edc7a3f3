/*
 * Connection states stored as the character codes of '0' to '3', running from connected to not
 * supported.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    public enum PSPConnectionStatus
    {
        ConnectedToPsp = 48, // 0x00000030
        NotConnectedToPsp = 49, // 0x00000031
        ComViaEcr = 50, // 0x00000032
        NotSupported = 51, // 0x00000033
    }
}
