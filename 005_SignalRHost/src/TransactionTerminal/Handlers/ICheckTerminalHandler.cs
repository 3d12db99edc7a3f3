/*
 * Handler contract that returns a TerminalState for a string input; the facade's matching method
 * takes a transaction id.
 */
namespace SignalRHost.TransactionTerminal.Handlers;

public interface ICheckTerminalHandler
{
    TerminalState Handle(string input);
}
