/*
 * Executes a purchase through the wrapper chosen by implementation type and maps the raw
 * MadaapiResponse to a result via the provider. Invalid results are logged as errors, and the
 * outcome is returned regardless of validity.
 */
using DeviceIntegrator.Devices.TransactionTerminal.Geidea.Madaapi;
using DeviceIntegrator.Devices.TransactionTerminal.Geidea.Result;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;

namespace DeviceIntegrator.Devices.TransactionTerminal.Geidea.Handlers;

[Dependency]
public sealed class GeideaTransactionHandler : IGeideaTransactionHandler
{
    private readonly IGeideaTransactionResultProvider _resultProvider;
    private readonly IMadaapiClientWrapperResolver _clientWrapperResolver;
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

    public GeideaTransactionHandler(IGeideaTransactionResultProvider resultProvider, IMadaapiClientWrapperResolver clientWrapperResolver)
    {
        _resultProvider = resultProvider;
        _clientWrapperResolver = clientWrapperResolver;
    }
    
    public ITransactionResult Handle(TransactionDto transactionDto, GeideaImplementationType implementationType)
    {
        Logger.Info($"{nameof(GeideaTransactionHandler)}.{nameof(Handle)}:: Transaction start");
        
        var madaapiClientWrapper = _clientWrapperResolver.Resolve(implementationType);
        var transactionResponse = madaapiClientWrapper.ExecutePurchase(transactionDto);
        var transactionResult = _resultProvider.Provide(transactionResponse);

        // Validity only decides whether an error is logged; it does not stop the outcome from
        // being returned. The logged text relies on the result's ToString.
        if(!transactionResult.IsValid)
        {
            Logger.Error($"{nameof(GeideaTransactionHandler)}.{nameof(Handle)}:: Failed to process the transaction => {transactionResult}");
        }
        Logger.Info($"{nameof(GeideaTransactionHandler)}.{nameof(Handle)}:: Transaction end");

        // The ! operator performs no check, so a null Outcome would reach the caller as null.
        return transactionResult.Outcome!;
    }
}
