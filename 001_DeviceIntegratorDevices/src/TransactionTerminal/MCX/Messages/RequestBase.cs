/*
 * Base for outgoing messages: each subclass stores the function identifier given to its
 * constructor and turns itself into bytes through the builder factory passed to GetBytes.
 */
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Communication;
using DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums;

namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Messages;

public abstract class RequestBase : IRequest
{
    protected readonly FunctionIdentifiers identifier;

    public abstract byte[] GetBytes(IRequestBuilderFactory factory);

    protected RequestBase(FunctionIdentifiers identifier)
    {
        this.identifier = identifier;
    }
}
