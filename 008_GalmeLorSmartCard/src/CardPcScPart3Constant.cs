namespace GalmeLor.SmartCard
{
    /// <summary>
    /// Values here are the bytes placed in pseudo-APDUs sent through a PC/SC reader; every command
    /// built from them uses CLA as its first byte.
    /// </summary>
    public static class CardPcScPart3Constant
    {
        public const string API_VERSION = "rev. 21FEB2022";
        public const byte CLA = 0xFF; // Pseudo-APDUs have a class that is not defined by ISO 7816.
        public const byte INS_GET_DATA = 0xCA; // Gets CSN/historical bytes on MIFARE.
        public const byte INS_GENERAL_AUTHENTICATE = 0x86; // Authenticates using a loaded key and a block number
        // PICOPASS and MIFARE use DECREMENT in pretty much the same way. There's no MIFARE counterpart for CREDIT.
        public const byte INS_DECREMENT = 0xD8; // Decrement by value
        public const byte INS_INCREMENT = 0xD4; // Increment by value
        // CREDIT uses both P1 and P2 in a different way, so it is kept as a separate command.
        public const byte INS_INCREMENT_DECREMENT = 0xC2; // CREDIT by value
        public const byte INS_LOAD_KEY = 0x82; // Loads a key in the reader's NV storage
        public const byte INS_READ_DATA = 0xB0; // Reads data from memory (static, applet tag etc.)
        public const byte INS_WRITE_DATA = 0xD6; // Writes data to memory (MIFARE types only)

        public const byte KEY_TYPE_PICOPASS_DEBIT = 0x00; // KD - a holder may debit their account
        public const byte KEY_TYPE_PICOPASS_CREDIT = 0x01; // KC - a holder may credit their account

        /// <summary>
        /// MIFARE key types start at 0x60, so they never overlap the PicoPass values 0x00 and 0x01.
        /// </summary>
        public const byte KEY_TYPE_MIFARE_A = 0x60; // Value key type; key must be six bytes
        public const byte KEY_TYPE_MIFARE_B = 0x61; // Value key type; key must be six bytes
        public const byte KEY_TYPE_INVALID = 0xFF; // Invalid key type, used internally
        /// <summary>
        /// Uses an int because 0xFFFF does not fit in a byte, unlike the key type sentinel.
        /// </summary>
        public const int KEY_NUMBER_INVALID = 0xFFFF; // Invalid key number, used internally

        /// <summary>
        /// Exposed as a mutable array, so any caller can change these bytes for the whole process;
        /// copy it before handing it to code that may write into it.
        /// </summary>
        public static readonly byte[] RID = { 0xA0, 0x00, 0x00, 0x03, 0x06 }; // PC/SC registered application provider identifier
    }
}
