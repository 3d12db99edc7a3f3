/*
 * Creates an ITransactionTerminal device instance without taking any arguments.
 */
using DeviceIntegrator.Devices.TransactionTerminal;

namespace SignalRHost.TransactionTerminal.Factories;

public interface ITransactionTerminalFactory
{
    ITransactionTerminal CreateTerminal();
}
