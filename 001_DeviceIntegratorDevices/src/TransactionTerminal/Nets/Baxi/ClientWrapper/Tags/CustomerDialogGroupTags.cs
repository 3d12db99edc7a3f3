/*
 * Tag numbers 2100 to 2106 for a customer dialogue group, each bounded by a Lenght or Range
 * attribute.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    /// <summary>
    /// BaxiTag appears on this enum, TerminalInfoTags and ValueAddedServiceTags, but not on
    /// CardInfoTags or FinancialTransactionDataTags.
    /// </summary>
    [BaxiTag]
    public enum CustomerDialogGroupTags
    {
        [Lenght(3)]
        CustomerDialogue = 2100, // 0x00000834
        [Range(1, 8)]
        TextID = 2101, // 0x00000835
        [Lenght(1)]
        KeyboardInputFormat = 2102, // 0x00000836
        [Lenght(1)]
        CardInputFormat = 2103, // 0x00000837
        [Lenght(3)]
        KeyboardMinChar = 2104, // 0x00000838
        [Lenght(3)]
        KeyboardMaxChar = 2105, // 0x00000839
        /// <summary>
        /// CustomerData is the only tag here whose Range starts at 0, and its upper bound is 128.
        /// </summary>
        [Range(0, 128)]
        CustomerData = 2106, // 0x0000083A
    }
}
