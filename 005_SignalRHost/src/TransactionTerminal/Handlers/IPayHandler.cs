/*
 * Handles a single card payment from CardPaymentDtoEx, the facade's Pay input, and exposes
 * TerminalStatusChanged.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal;

namespace SignalRHost.TransactionTerminal.Handlers;

public interface IPayHandler
{
    event EventHandler<TerminalStatusEventArgs> TerminalStatusChanged;
    
    CardPaymentResponse Handle(CardPaymentDtoEx input);
}
