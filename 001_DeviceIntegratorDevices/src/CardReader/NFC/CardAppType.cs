/*
 * Card application kinds stored as numeric values, with Unknown as zero.
 */
namespace DeviceIntegrator.Devices.CardReader.NFC;
public enum CardAppType
{
    Unknown = 0x00,
    Application1 = 0x01,
    Application2 = 0x01
}
