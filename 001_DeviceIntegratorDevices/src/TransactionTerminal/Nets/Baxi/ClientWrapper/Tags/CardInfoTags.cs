/*
 * Numeric tag identifiers for card information, each annotated with either a Lenght attribute or a
 * Range attribute carrying numeric bounds.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    public enum CardInfoTags
    {
        /// <summary>
        /// Members are not in numeric order, since 3010 comes first and 3015 last, so declaration
        /// order cannot stand in for tag value.
        /// </summary>
        [Lenght(3)]
        GetCardInfo = 3010, // 0x00000BC2
        [Range(1, 20)]
        ICCGroupIDInformation = 3000, // 0x00000BB8
        [Range(1, 19)]
        CardDataPAN = 3001, // 0x00000BB9
        [Range(1, 10)]
        IssuerID = 3002, // 0x00000BBA
        [Lenght(3)]
        CountryCode = 3003, // 0x00000BBB
        [Lenght(1)]
        CardRestrictions = 3004, // 0x00000BBC
        [Lenght(1)]
        CardFee = 3005, // 0x00000BBD
        [Range(1, 39)]
        Track2 = 3009, // 0x00000BC1
        [Lenght(3)]
        TCC = 3011, // 0x00000BC3
        [Range(0, 16)]
        BankAgent = 3012, // 0x00000BC4
        /// <summary>
        /// Several ranges here start at 0 (BankAgent, Track3, ChipLoyaltyInfo), while the others
        /// start at 1.
        /// </summary>
        [Range(0, 107)]
        Track3 = 3013, // 0x00000BC5
        [Range(0, 107)]
        ChipLoyaltyInfo = 3014, // 0x00000BC6
        /// <summary>
        /// RequestAll3xxxTags is 3999 with Lenght(0), set apart from the 3000 to 3015 block.
        /// </summary>
        [Lenght(0)]
        RequestAll3xxxTags = 3999, // 0x00000F9F
        [Lenght(1)]
        IFRPriority = 3015, // 0x00000BC7
    }
}
