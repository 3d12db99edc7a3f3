/*
 * Create returns the check-status command string and takes no arguments.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Commands
{
    public interface ICheckStatusCommandFactory
    {
        string Create();
    }
}
