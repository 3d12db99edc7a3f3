/*
 * Terminal response codes, with each member's two-character code held in its Description
 * attribute.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Kasikorn.Frames
{
    public enum ResponseCode
    {
        /// <summary>
        /// Only Approved ("00") and VoiceReferral ("01") have numeric codes; all the others are
        /// letter pairs. Member numbers follow declaration order, so Approved is 0 and LineBusy is
        /// 11.
        /// </summary>
        [Description(Description = "00")]
        Approved,
        [Description(Description = "01")]
        VoiceReferral,
        [Description(Description = "ND")]
        Declined, 
        [Description(Description = "ED")]
        DestinationError,
        [Description(Description = "EN")]
        NetworkRequestError,
        [Description(Description = "TO")]
        TimeoutError,
        [Description(Description = "NA")]
        TransactionNotAvailable,
        [Description(Description = "UC")]
        Cancelled, 
        [Description(Description = "MO")]
        TerminalBusy,
        [Description(Description = "RO")]
        ReversalInProgress, 
        [Description(Description = "CF")]
        CardFail,
        [Description(Description = "LP")]
        LineBusy
    }
}
