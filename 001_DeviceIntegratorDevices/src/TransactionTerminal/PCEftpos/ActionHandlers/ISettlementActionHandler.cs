/*
 * Settlement handler that raises SettlementStatusChanged and handles a response; isPreSettlement
 * defaults to false, so callers that omit it pass false.
 */
using System;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.ActionHandlers;

public interface ISettlementActionHandler
{
    event EventHandler<TerminalStatusEventArgs> SettlementStatusChanged;
    IResult HandleResponse(bool isPreSettlement = false);
}
