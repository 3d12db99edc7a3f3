/*
 * Card bin fill states backed by byte, so a raw status byte casts directly to them.
 */
namespace DeviceIntegrator.Devices.CardSupplier.CRT591.Communication;
internal enum CardBinStatusEnum : byte
{
    CardBinNotFull = 0x30,
    CardBinAlmostFull = 0x31,
    CardBinFull = 0x32
}
