/*
 * Serial flow control modes for CleanCash, numbered 0 to 3.
 */
namespace DeviceIntegrator.Devices.FiscalizationControl.CleanCash;

public enum CleanCashFlow
{
    None = 0x00,
    DTR = 0x01,
    RTS = 0x02,
    Xoff = 0x03
}
