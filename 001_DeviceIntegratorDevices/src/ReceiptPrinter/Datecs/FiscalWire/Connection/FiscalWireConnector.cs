/*
 * Picks how a FiscalWire command is delivered. The first injected strategy that reports itself
 * usable handles the call, and its result is passed back unchanged. When no strategy qualifies, an
 * error result is returned instead.
 */
using System.Collections.Generic;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.ReceiptPrinter.Datecs.FiscalWire.Connection;


[Dependency]
public sealed class FiscalWireConnector : IFiscalWireConnector
{
    private readonly IEnumerable<IFiscalWireConnectionStrategy> _connectionStrategies;

    public FiscalWireConnector(IEnumerable<IFiscalWireConnectionStrategy> connectionStrategies)
    {
        _connectionStrategies = connectionStrategies;
    }
    
    public Result<FiscalWirePrintStatus> Connect(string commandPath, AnswerFileLocation answerPath)
    {
        // The enumeration order sets priority when several strategies report themselves usable,
        // for example when more than one has Force set.
        foreach (var connectionStrategy in _connectionStrategies)
        {
            if (connectionStrategy.CanBeUsed())
            {
                return connectionStrategy.Use(commandPath, answerPath);
            }
        }

        return new Result<FiscalWirePrintStatus>(new ErrorMessage("No suitable strategy for connection has been found"));
    }
}
