/*
 * Terminal information tag numbers from 1000 to 1016, each bounded by a Lenght or Range attribute,
 * with gaps at 1008, 1009 and 1011.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    [BaxiTag]
    public enum TerminalInfoTags
    {
        /// <summary>
        /// The ITUTestInfo and ITUStatusInfo tags share their names with the enums of the same
        /// names, whose values are 32 and 33.
        /// </summary>
        [Lenght(1)]
        ITUTestInfo = 1000, // 0x000003E8
        [Lenght(1)]
        ITUStatusInfo = 1001, // 0x000003E9
        [Lenght(8)]
        TerminalID = 1002, // 0x000003EA
        [Lenght(6)]
        SiteID = 1003, // 0x000003EB
        [Lenght(4)]
        ITUVersion = 1004, // 0x000003EC
        [Range(4, 10)]
        ITUSWVersion = 1005, // 0x000003ED
        [Lenght(14)]
        ITUTimeStampPowerOn1 = 1006, // 0x000003EE
        [Lenght(14)]
        ITUTimeStampPowerOn2 = 1007, // 0x000003EF
        [Range(1, 20)]
        ITUPhysicalSerialNumber = 1010, // 0x000003F2
        [Lenght(1)]
        PSPConnectionStatus = 1012, // 0x000003F4
        [Lenght(1)]
        CardInsertedStatus = 1013, // 0x000003F5
        [Lenght(2)]
        SetITULanguageCode = 1014, // 0x000003F6
        [Lenght(2)]
        SetServiceTextId = 1015, // 0x000003F7
        /// <summary>
        /// TerminalRebootStatus has Lenght(0), as RequestAll3xxxTags does in CardInfoTags.
        /// </summary>
        [Lenght(0)]
        TerminalRebootStatus = 1016, // 0x000003F8
    }
}
