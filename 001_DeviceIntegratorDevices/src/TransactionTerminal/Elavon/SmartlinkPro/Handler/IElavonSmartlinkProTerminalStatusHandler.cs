/*
 * Reads the SmartlinkPro terminal status as a PedStateOutcome, where Unknown is 0.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.SmartlinkPro.Handler
{
    public interface IElavonSmartlinkProTerminalStatusHandler
    {
        PedStateOutcome GetTerminalStatus();
    }
}
