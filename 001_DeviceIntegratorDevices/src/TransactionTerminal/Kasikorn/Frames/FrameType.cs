/*
 * Single-byte frame markers; Ack and Nack use the ASCII ACK (0x06) and NAK (0x15) codes.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Frames
{
    internal enum FrameType : byte
    {
        Ack = 0x06,
        Nack = 0x15,
        PosData = 0x36
    }
}
