/*
 * Handles a multi-card payment DTO, returns a CardPaymentResponse and exposes
 * TerminalStatusChanged for terminal status updates.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal;
using SignalRHost.Dto;

namespace SignalRHost.TransactionTerminal.Handlers;

public interface IMultiPayHandler
{
    event EventHandler<TerminalStatusEventArgs> TerminalStatusChanged;
    
    CardPaymentResponse Handle(MultiCardPaymentDto input);
}
