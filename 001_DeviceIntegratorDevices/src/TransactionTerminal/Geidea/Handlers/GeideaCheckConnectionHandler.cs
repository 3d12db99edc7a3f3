/*
 * Asks the terminal wrapper chosen for the implementation type to check its connection. It returns
 * true only when the result equals MadaapiResult.Success; any other result code gives false.
 * Exceptions from resolution or from the client call propagate to the caller.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Geidea.Madaapi;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Handlers;

[Dependency]
public sealed class GeideaCheckConnectionHandler : IGeideaCheckConnectionHandler
{
    private readonly IMadaapiClientWrapperResolver _clientWrapperResolver;
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

    public GeideaCheckConnectionHandler(IMadaapiClientWrapperResolver clientWrapperResolver)
    {
        _clientWrapperResolver = clientWrapperResolver;
    }

    public bool Handle(GeideaImplementationType implementationType)
    {
        // The wrapper is resolved before the start log, so a resolution failure leaves no start
        // entry.
        var madaapiClientWrapper = _clientWrapperResolver.Resolve(implementationType);

        Logger.Info($"{nameof(GeideaCheckConnectionHandler)}.{nameof(Handle)}:: Check connection start");
        
        var checkConnectionResponse = madaapiClientWrapper.CheckConnection();

        Logger.Info($"{nameof(GeideaCheckConnectionHandler)}.{nameof(Handle)}:: Check connection end => {checkConnectionResponse.Result}");

        return checkConnectionResponse.Result == MadaapiResult.Success;
    }
}
