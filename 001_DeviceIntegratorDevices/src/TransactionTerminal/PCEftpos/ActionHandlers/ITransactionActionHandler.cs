/*
 * Handles a TransactionRequest and returns an IOptional<ITransactionResult>, and raises
 * TransactionStatusChanged with TerminalStatusEventArgs.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.Serialization.Messages.Request;
using DeviceIntegrator.Infrastructure.BaseTypes.Monads;

namespace DeviceIntegrator.Devices.TransactionTerminal.PCEftpos.ActionHandlers;

public interface ITransactionActionHandler
{
    event EventHandler<TerminalStatusEventArgs> TransactionStatusChanged;
    IOptional<ITransactionResult> Handle(TransactionRequest request);
}
