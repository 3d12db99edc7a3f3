/*
 * Choices for what happens to the card, numbered from LeaveCard (0) to Confiscate (4).
 */
namespace GalmeLor.SmartCard
{
    public enum SCardDisposition
    {
        LeaveCard = 0, 
        ResetCard, 
        UnpowerCard, 
        EjectCard, 
        Confiscate 
    }
}
