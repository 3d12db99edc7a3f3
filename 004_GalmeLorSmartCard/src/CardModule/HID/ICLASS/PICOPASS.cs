namespace GalmeLor.SmartCard.CardModule.HID.ICLASS
{
    /// <summary>
    /// Holds the card's command bytes, block numbers and key types; key type values are public
    /// while command codes stay internal to this assembly.
    /// </summary>
    public static class PICOPASS {
        internal const System.Byte SelectCommandCode = 0x80;
        internal const System.Byte CheckCommandCode  = 0x88;
        internal const System.Byte ReadCommandCode   = 0xB0;
        internal const System.Byte UpdateCommandCode = 0xD6;
        internal const System.Byte BlockZero         = 0;
        internal const System.Byte BlockOne          = 1;
        internal const System.Byte BlockTwo          = 2;
        internal const System.Byte SingleByteFlag    = 1;
        /// <summary>
        /// Highest page address accepted, so valid pages run from zero to 0x21.
        /// </summary>
        internal const System.Byte MaxPageAddress    = 0x21;
        /// <summary> Key type for This instance is a transport key </summary>
        public const System.Int32 KEY_TYPE_TRANSPORT = 0x0080;
        /// <summary> Key type for This instance is a debit key </summary>
        public const System.Int32 KEY_TYPE_DEBIT = 0x0081;
        /// <summary> Key type for This instance is a credit key </summary>
        public const System.Int32 KEY_TYPE_CREDIT = 0x0082;
        internal const System.String CardModuleName = "Picopass (iCLASS) card module rev 03DEC2020";
    }
}
