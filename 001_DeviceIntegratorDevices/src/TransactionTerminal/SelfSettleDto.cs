/*
 * Declares an empty abstract base type with no members of its own.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal
{
    public abstract class SelfSettleDto
    {
    }
}
