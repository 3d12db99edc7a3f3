/*
 * Value-added service tag numbers 2000 to 2015 plus 3015, each with a Lenght or Range bound;
 * several share names with enums such as StatusCode, TerminalCVM, TerminalCard and CardValidation.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags
{
    [BaxiTag]
    public enum ValueAddedServiceTags
    {
        [Lenght(3)]
        ValueAddedService = 2000, // 0x000007D0
        [Range(0, 32)]
        CustomerId = 2001, // 0x000007D1
        [Lenght(3)]
        PSPCommand = 2002, // 0x000007D2
        [Lenght(2)]
        StatusCode = 2003, // 0x000007D3
        [Range(0, 32)]
        StatusText = 2004, // 0x000007D4
        [Range(0, 32)]
        CustomerName = 2005, // 0x000007D5
        [Range(0, 64)]
        InformationField1 = 2006, // 0x000007D6
        [Range(0, 64)]
        InformationField2 = 2007, // 0x000007D7
        [Lenght(3)]
        PSPVASID = 2008, // 0x000007D8
        [Range(0, 32)]
        CustomerId2 = 2009, // 0x000007D9
        [Lenght(2)]
        ExcludeIssuer = 2010, // 0x000007DA
        [Lenght(1)]
        TerminalCVM = 2011, // 0x000007DB
        [Lenght(2)]
        TerminalCard = 2012, // 0x000007DC
        [Range(1, 8)]
        TerminalAmount = 2013, // 0x000007DD
        [Range(0, 52)]
        SignatureToken = 2014, // 0x000007DE
        [Lenght(2)]
        CardValidation = 2015, // 0x000007DF
        /// <summary>
        /// The number 3015 is also CardInfoTags.IFRPriority, but here the member is spelled
        /// IFRpriority, so a lookup by name gives different results in the two enums.
        /// </summary>
        [Lenght(1)]
        IFRpriority = 3015, // 0x00000BC7
    }
}
