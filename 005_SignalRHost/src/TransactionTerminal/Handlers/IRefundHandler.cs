/*
 * Handles a terminal RefundRequest, returns a RefundResponse and exposes TerminalStatusChanged; it
 * is a different type from the receipt printer IRefundHandler in the other namespace.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal;
using DeviceIntegrator.Devices.TransactionTerminal.Refunds;

namespace SignalRHost.TransactionTerminal.Handlers;

public interface IRefundHandler
{
    event EventHandler<TerminalStatusEventArgs> TerminalStatusChanged;

    RefundResponse Handle(RefundRequest input); 
}
