/*
 * Returns a RequestBuilder for the given function identifier code.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication
{
    public interface IRequestBuilderFactory
    {
        RequestBuilder Create(FunctionIdentifiers identifier);
    }
}
