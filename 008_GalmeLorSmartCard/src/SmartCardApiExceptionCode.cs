/*
 * Error codes for smart-card API exceptions; SystemIntegrity, value 0, is the only one.
 */
namespace GalmeLor.SmartCard
{
    public enum SmartCardApiExceptionCode
    {
        SystemIntegrity = 0
    }
}
