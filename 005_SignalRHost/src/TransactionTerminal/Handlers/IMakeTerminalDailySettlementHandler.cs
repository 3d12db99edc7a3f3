/*
 * Handler contract that runs the terminal daily settlement and reports the outcome as a bool.
 */
namespace SignalRHost.TransactionTerminal.Handlers;

public interface IMakeTerminalDailySettlementHandler
{
    bool Handle();
}
