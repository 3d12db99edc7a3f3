/*
 * Create returns the check-connection command as a string and takes no input.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Commands
{
    public interface ICheckConnectionCommandFactory
    {
        string Create();
    }
}
