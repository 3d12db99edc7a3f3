namespace GalmeLor.SmartCard.DataModule.Wiegand
{
    /// <summary>
    /// Specifies the idenfiers extracted from the Wiegand bit stream
    /// </summary>
    public enum WiegandDataIdentifier
    {
        /// <summary>
        /// Listed first, so it has the value zero and is what an unset identifier reads as.
        /// </summary>
        UNKNOWN,

        /// <summary>
        /// The whole Wiegand bit stream (WG)
        /// </summary>
        WEIGAND_RAW,
        
        CARD_NUMBER,

        FACILITY_CODE,

        /// <summary>
        /// The card issue code
        /// </summary>
        CIC
    }
}
