/*
 * Enumerations for the Omnikey reader module: session mode, reader model, byte-sized key selectors
 * and session status. Each zero member is the value an unset field of that type holds.
 */
namespace GalmeLor.SmartCard.ReaderModule.Omnikey
{
    public enum ReaderSessionMode
    {
        UnknowSessionMode = 0,
        User,
        Administrator
    }

    public enum ReaderType
    {
        UnknownReaderType = 0,
        Omnikey5x21,
        Omnikey5x26,
        Omnikey5x27,
        Omnikey5x22,
        Omnikey5x23
    }

    /// <summary>
    /// Backed by byte, so each member converts directly to a single byte value.
    /// </summary>
    public enum SessionAccessRights : byte
    {
        UserAdminCipherKey = 0x44,
        iCLASSReadWriteCipherKey = 0x46,
        iCLASSReadOnlyCipherKey = 0x48
    }

    public enum SessionStatus
    {
        NotEstablished = 0,
        GetChallange,
        Authentication,
        SessionEstablished
    }
}
