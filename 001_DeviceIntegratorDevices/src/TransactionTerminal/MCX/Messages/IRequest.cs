/*
 * Serializes a request to bytes using builders from the supplied factory.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages
{
    public interface IRequest
    {
        byte[] GetBytes(IRequestBuilderFactory factory);
    }
}
