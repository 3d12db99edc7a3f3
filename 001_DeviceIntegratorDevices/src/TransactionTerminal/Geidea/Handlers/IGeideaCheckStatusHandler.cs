/*
 * Returns a yes/no status check for the given implementation type.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Handlers
{
    public interface IGeideaCheckStatusHandler
    {
        bool Handle(GeideaImplementationType implementationType);
    }
}
