/*
 * ASCII control bytes STX, ETX and ACK, used in VX520 framing.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.VerifoneVX520;

public static class VX520Frame
{
    public const byte STX = 0x02;
    public const byte ETX = 0x03;
    public const byte ACK = 0x06;
}
