/*
 * Reads the terminal state through the ECR library's StatusClass, logs it and returns it as a
 * PedStateOutcome.
 */
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using ECRUtilATLLib;
using DeviceIntegrator.Devices.TransactionTerminal.Elavon.NewProtocol.Response.Outcomes;
using NLog;

namespace DeviceIntegrator.Devices.TransactionTerminal.Elavon.SmartlinkPro.Handler;

[Dependency]
public class ElavonSmartlinkProTerminalStatusHandler : IElavonSmartlinkProTerminalStatusHandler
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    public PedStateOutcome GetTerminalStatus()
    {
        var status = new StatusClass();
        status.GetTerminalState();
        
        // The numeric state is cast without checking, so a code with no matching PedStateOutcome
        // member comes back as a bare number rather than Unknown.
        var terminalStatus = (PedStateOutcome)status.StateOut;
        Logger.Info("{Device}:: Check terminal status: {state}", nameof(ElavonSmartlinkProTransactionTerminal), terminalStatus);
        return terminalStatus;
    }
}
