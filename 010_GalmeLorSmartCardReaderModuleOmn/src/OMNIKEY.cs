/*
 * Holds 0x6982, an ISO 7816 status word (SW1 SW2) packed into one int.
 */
namespace GalmeLor.SmartCard.ReaderModule.Omnikey
{
    public static class OMNIKEY
    {
        public const int ErrorSecurityStatusNotSatisfied = 0x6982;
    }
}
