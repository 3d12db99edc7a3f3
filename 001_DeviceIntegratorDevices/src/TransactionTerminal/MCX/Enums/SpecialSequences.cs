/*
 * Each constant is two characters, a backslash followed by a letter, not a newline or other
 * control character.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums
{
    public static class SpecialSequences
    {
        public const string OK = "\\n";
        public const string CORRECT = "\\b";
        public const string STOP = "\\e";
    }
}
