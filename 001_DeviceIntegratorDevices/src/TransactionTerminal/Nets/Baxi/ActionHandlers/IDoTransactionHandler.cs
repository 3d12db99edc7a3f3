/*
 * Handles a transaction, returns the common result, and raises status change events along the way.
 */
using System;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ActionHandlers
{
    public interface IDoTransactionHandler
    {
        event EventHandler<TerminalStatusEventArgs> TransactionStatusChanged;

        ITransactionResult Handle(TransactionDto dto);
    }
}
