/*
 * Signal kinds a card reader can give, each with a fixed numeric code.
 */
namespace DeviceIntegrator.Devices.CardReader.Common;

public enum SignalType
{
    Beep = 0x00,
    RedLight = 0x01,
    GreenLight = 0x02,
    Pause = 0x04,
}
