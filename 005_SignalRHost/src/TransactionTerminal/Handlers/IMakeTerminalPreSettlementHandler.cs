/*
 * Runs a terminal pre-settlement, reports the outcome as a bool and exposes TerminalStatusChanged
 * for terminal status updates.
 */
using System;
using DeviceIntegrator.Devices.TransactionTerminal;

namespace SignalRHost.TransactionTerminal.Handlers;

public interface IMakeTerminalPreSettlementHandler
{
    event EventHandler<TerminalStatusEventArgs> TerminalStatusChanged;
    
    bool Handle(); 
}
