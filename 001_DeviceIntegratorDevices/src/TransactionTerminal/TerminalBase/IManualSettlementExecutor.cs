/*
 * Runs a manual settlement and reports the outcome as a bool.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.TerminalBase;

public interface IManualSettlementExecutor
{
    bool ExecuteSettlement();
}
