/*
 * Handles a transaction status DTO without returning a result and exposes TerminalStatusChanged;
 * it takes the same input type as the facade's DoNotifyTxStatus.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal;
using SignalRHost.Dto;

namespace SignalRHost.TransactionTerminal.Handlers;

public interface INotifyTransactionTerminalTxStatusHandler
{
    event EventHandler<TerminalStatusEventArgs> TerminalStatusChanged;

    void Handle(TransactionTerminalTxStatusDto dto);
}
