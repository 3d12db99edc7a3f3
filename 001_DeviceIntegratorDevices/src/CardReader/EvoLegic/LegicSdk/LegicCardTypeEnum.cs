/*
 * Card technology kinds named for the Legic reader SDK.
 */
namespace DeviceIntegrator.Devices.CardReader.EvoLegic.LegicSdk
{
    enum LegicCardTypeEnum
    {
        Legic,
        Iso15693,
        Iso14443A,
        Iso14443B,
        InsideSecure,
        SonyFelica
    }
}
