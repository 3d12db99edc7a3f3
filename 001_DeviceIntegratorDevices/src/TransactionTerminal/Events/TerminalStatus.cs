using DeviceIntegrator.Devices.TransactionTerminal.ElavonProtocol.Dto;

namespace DeviceIntegrator.Devices.TransactionTerminal.Events;

/// <summary>
/// Progress a terminal reports through TerminalStatusEventArgs.StateOut, which carries PED state
/// codes: Processing while the terminal works, Completion once it has answered.
/// </summary>
public enum TerminalStatus : short
{
    TransactionProcessing = PedState.Processing,
    TransactionReady = PedState.Completion
}
