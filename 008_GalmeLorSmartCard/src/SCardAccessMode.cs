/*
 * Names the modes for opening a card connection; Exclusive is 1 and Shared is 2.
 */
namespace GalmeLor.SmartCard
{
    public enum SCardAccessMode
    {
        Null = 0, 
        Shared = 2, 
        Exclusive = 1, 
        Direct = 3 
    }
}
