namespace GalmeLor.SmartCard.CardModule.HID.SEOS
{
    /// <summary>
    /// Tags used in commands of the SEOS applet.
    /// </summary>
    public static class SEOS_TAG
    {
        /// <summary>
        /// Use to request the Hidden File Media
        /// </summary>
        public const byte HFMEDIA_REQUEST = 0xA3;

        /// <summary>
        /// Get Data command used by HID SEOS Cards to send commands.
        /// </summary>
        public const byte GET_DATA = 0xA8;

        /// <summary>
        /// Put Data command used by HID SEOS Cards to send commands.
        /// </summary>
        public const byte PUT_DATA = 0xA9;
    }
}
