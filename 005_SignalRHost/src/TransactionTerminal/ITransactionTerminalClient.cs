/*
 * Client contract that receives terminal status changes as TerminalStatusEventArgs, each call
 * returning a Task.
 */
using System.Threading.Tasks;
using DeviceIntegrator.Devices.TransactionTerminal;

namespace SignalRHost.TransactionTerminal;

public interface ITransactionTerminalClient
{
    Task TransactionStatusChanged(TerminalStatusEventArgs state);
}
