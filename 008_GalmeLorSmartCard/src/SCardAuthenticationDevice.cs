/*
 * Bit flags for reader input and authentication devices, so values combine: Numeric | Display
 * gives 130.
 */
namespace GalmeLor.SmartCard
{
    [System.Flags]
    public enum SCardAuthenticationDevice
    {
        None = 0, 
        Reserved = 1, 
        Numeric = 2, 
        Keyboard = 4, 
        Fingerprint = 8, 
        Retinal = 16, 
        Image = 32, 
        Voice = 64, 
        Display = 128, 
        EncryptedInput = 32768 
    }
}
