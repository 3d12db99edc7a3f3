/*
 * Handles a refund request, returns the common result, and raises status change events along the
 * way.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ActionHandlers
{
    public interface IDoRefundHandler
    {
        event EventHandler<TerminalStatusEventArgs> TransactionStatusChanged;

        ITransactionResult Handle(RefundRequest dto);
    }
}
