/*
 * Runs CmDotCom payments and refunds and raises an event when the terminal's transaction status
 * changes.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;

namespace DeviceIntegrator.Devices.TransactionTerminal.CmDotCom;

public interface ICmDotComTransactionHandler
{
    public ITransactionResult ExecuteTransaction(TransactionDto dto);
    public ITransactionResult ExecuteRefund(RefundRequest dto);
    event EventHandler<TerminalStatusEventArgs> TransactionStatusChanged;
}
