/*
 * Names the physical channel a reader connects through; each value is a single bit except Unknown
 * and Vendor.
 */
namespace GalmeLor.SmartCard
{
    public enum SCardChannelType
    {
        Unknown = 0, 
        Serial = 1, 
        Parallel = 2, 
        Keyboard = 4, 
        SCSI = 8, 
        IDE = 16, 
        USB = 32, 
        PCMCIA = 64, 
        Vendor = 240 
    }
}
