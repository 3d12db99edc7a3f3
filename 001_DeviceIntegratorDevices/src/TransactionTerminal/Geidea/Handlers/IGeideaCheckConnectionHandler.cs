/*
 * Returns a yes/no connection check for the given implementation type.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Handlers
{
    public interface IGeideaCheckConnectionHandler
    {
        bool Handle(GeideaImplementationType implementationType);
    }
}
