/*
 * Internal list of Legic reader features, numbered from zero in the order declared.
 */
namespace DeviceIntegrator.Devices.CardReader.EvoLegic.LegicSdk
{
    internal enum LegicReaderFeatureEnum
    {
        Leds,
        Buzzer,
        ReaderType,
        HardwareRev,
        Power,
        BootLoader,
        Firmware,
        CryptMode,
        Card,
        SelectFile
    }
}
