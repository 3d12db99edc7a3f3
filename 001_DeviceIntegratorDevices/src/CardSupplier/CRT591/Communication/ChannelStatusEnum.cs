/*
 * Card channel positions backed by byte, castable from a status byte.
 */
namespace DeviceIntegrator.Devices.CardSupplier.CRT591.Communication;
internal enum ChannelStatusEnum : byte
{
    NoCardInChannel = 0x30,
    OneCardAtFrontSide = 0x31,
    OneCardAtRfPosition = 0x32
}
