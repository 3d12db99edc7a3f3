/*
 * Maps an implementation type to the client wrapper that is then called for that transport.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Geidea.Handlers;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Madaapi
{
    public interface IMadaapiClientWrapperResolver
    {
        IMadaapiClientWrapper Resolve(GeideaImplementationType implementationType);
    }
}
