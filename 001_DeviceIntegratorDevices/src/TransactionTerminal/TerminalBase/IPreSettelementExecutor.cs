/*
 * Runs a pre-settlement, returns a bool, and raises terminal status-change events.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;

public interface IPreSettelementExecutor
{
    bool ExecutePreSettlement();
    event EventHandler<TerminalStatusEventArgs> TerminalStatusChanged;
}
