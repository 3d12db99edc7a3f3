/*
 * Legic file or segment kinds, each with an explicit byte code.
 */
namespace DeviceIntegrator.Devices.CardReader.EvoLegic.LegicSdk
{
    enum LegicFileTypeEnum
    {
        IgnoreSeg = 0x00,
        MT = 0x20,
        DataSeg = 0x40,
        LegicSeg = 0x50,
        MTPlus = 0xC0
    }
}
