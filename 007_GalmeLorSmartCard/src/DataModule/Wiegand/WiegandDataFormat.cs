namespace GalmeLor.SmartCard.DataModule.Wiegand
{
    /// <summary>
    /// Specifies the Wiegand format of a card
    /// </summary>
    public enum WiegandDataFormat
    {
        /// <summary>
        /// Listed first, so it has the value zero and is the default of any unset format.
        /// </summary>
        UNKNOWN,
        HID_H10301,
        HID_H10302,
        HID_H10304,
        HID_H10320,
        HID_CORP1000,
        INDALA_FLEXPASS26,
        HID_CORP1000_35,
        HID_CORP1000_48,
        HID_H10307
    }
}
