/*
 * Scopes for a card-service context: User 0, Terminal 1, System 2.
 */
namespace GalmeLor.SmartCard
{
    public enum SCardContextScope
    {
        User = 0, 
        Terminal, 
        System 
    }
}
