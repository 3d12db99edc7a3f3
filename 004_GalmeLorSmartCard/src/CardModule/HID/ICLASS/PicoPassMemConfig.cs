/*
 * Each value is a distinct single bit, so several combine with bitwise OR.
 */
namespace GalmeLor.SmartCard.CardModule.HID.ICLASS
{
    public enum PicoPassMemConfig : int
    {
        KeyAccess = 1,
        LockAuth = 2,
        Iso14443B_3 = 4,
        RFU_1 = 8,
        Mem2Kbit = 16,
        Book = 32,
        RFU_2 = 64,
        Mem16kbit = 128,
    }
}
