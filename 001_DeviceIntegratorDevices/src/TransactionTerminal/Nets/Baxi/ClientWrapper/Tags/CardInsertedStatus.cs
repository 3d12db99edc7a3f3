/*
 * Card presence states, stored as the character codes of '0', '1' and '2'.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    public enum CardInsertedStatus
    {
        Withdrawn = 48, // 0x00000030
        Inserted = 49, // 0x00000031
        Swiped = 50, // 0x00000032
    }
}
