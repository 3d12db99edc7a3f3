/*
 * ASCII control codes used as separators: 31 is the unit separator and 30 the record separator.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    public enum Separator
    {
        UnitSeparator = 31, // 0x0000001F
        RecordSeparator = 30, // 0x0000001E
    }
}
