/*
 * Parameterless handler for the normal status action, returning an IResult.
 */
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.ActionHandlers;

public interface INormalStatusActionHandler
{
    IResult Handle();
}
