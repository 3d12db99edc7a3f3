namespace GalmeLor.SmartCard.CardModule.HID.SEOS
{
    /// <summary>
    /// Names the default identifiers of a SEOS applet.
    /// </summary>
    public static class SeosDefaultOID
    {
        /// <summary>
        /// pASID
        /// </summary>
        public static readonly byte[] OPEN_ADF1 = new byte[] { 0x80, 0x02 };

        /// <summary>
        /// sASID
        /// </summary>
        public static readonly byte[] OPEN_ADF2 = new byte[] { 0x80, 0x03 };

        /// <summary>
        /// sASID
        /// </summary>
        public static readonly byte[] BIO_ADF = new byte[] { 0x80, 0x03 };

        /// <summary>
        /// KENC
        /// </summary>
        public static readonly byte[] KEY_ENC = new byte[] { 0x00, 0x01 };

        /// <summary>
        /// KMAC
        /// </summary>
        public static readonly byte[] KEY_MAC = new byte[] { 0x00, 0x02 };

        /// <summary>
        /// KAUTH
        /// </summary>
        public static readonly byte[] KEY_AUTH = new byte[] { 0x00, 0x03 };
    }
}
