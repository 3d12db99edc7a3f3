/*
 * Stacker card levels backed by byte, castable from a status byte.
 */
namespace DeviceIntegrator.Devices.CardSupplier.CRT591.Communication;
internal enum StackerStatusEnum : byte
{
    NoCardInStacker = 0x30,
    FewCardsInStacker = 0x31,
    EnoughCardsInStacker = 0x32
}
