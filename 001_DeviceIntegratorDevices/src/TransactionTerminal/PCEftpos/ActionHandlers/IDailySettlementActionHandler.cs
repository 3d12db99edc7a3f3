/*
 * Parameterless handler for the daily settlement action, returning an IResult from the Monads
 * namespace.
 */
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.ActionHandlers;

public interface IDailySettlementActionHandler
{
    IResult Handle();
}
