/*
 * Resolves the terminal wrapper for the implementation type, runs its status check and returns
 * true only for MadaapiResult.Success; every other code gives false.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Geidea.Madaapi;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Handlers;

[Dependency]
public sealed class GeideaCheckStatusHandler : IGeideaCheckStatusHandler
{
    private readonly IMadaapiClientWrapperResolver _clientWrapperResolver;
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

    public GeideaCheckStatusHandler(IMadaapiClientWrapperResolver clientWrapperResolver)
    {
        _clientWrapperResolver = clientWrapperResolver;
    }

    public bool Handle(GeideaImplementationType implementationType)
    {
        Logger.Info("Check status start");

        // Resolution runs after the start log here, unlike in the connection handler, so a failure
        // still leaves a start entry.
        var madaapiClientWrapper = _clientWrapperResolver.Resolve(implementationType);
        
        var checkStatusResponse = madaapiClientWrapper.CheckStatus();
        
        Logger.Info($"Check status end => {checkStatusResponse.Result}");

        return checkStatusResponse.Result == MadaapiResult.Success;
    }
}
